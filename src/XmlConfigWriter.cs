/*
 * Writes two XML files from a connection string and a DataSet. The first file lists the connection
 * parameters under a database element. The second, ClassMap.xml, sits beside it and describes each
 * table as a class with typed attributes. WriteConfig splits the Setting's DBSrc into name/value
 * pairs and writes the database element, taking the database name from Initial Catalog. It then
 * writes the class map from the DataSet tables, so both the Setting and the DataSet must be set
 * first.
 */
using System;
using System.Xml;
using System.Data;
using System.IO;
using System.Collections;

namespace MyAddins
{
	public class XmlConfigWriter
	{
		private const string DATABASE=		"database";
		private const string MAP=			"map";

		/// <summary>
		/// Fills each class element's database attribute; it holds the placeholder until
		/// WriteRelationalDatabase finds an Initial Catalog.
		/// </summary>
		private string databaseName;
		

		private string dbXmlFile;
		private DataSet	ds;
		private ArrayList m_Databases;
		private Setting setting;
		private ArrayList m_DatabaseStrings;
		public XmlConfigWriter()
		{
			databaseName="databaseMapName";
			m_DatabaseStrings=new ArrayList();
			m_Databases=new ArrayList();
			dbXmlFile="";
		}
		public XmlConfigWriter(string fileName)
		{
			databaseName="databaseMapName";
			m_DatabaseStrings=new ArrayList();
			m_Databases=new ArrayList();
			dbXmlFile=fileName;
		}
		public XmlConfigWriter(string fileName,Setting setting)
		{
			databaseName="databaseMapName";
			m_DatabaseStrings=new ArrayList();
			m_Databases=new ArrayList();
			dbXmlFile=fileName;
			this.setting=setting;
		}

		/// <summary>
		/// Matches on the CLR type's full name; any unlisted type, such as System.Char, yields
		/// "**".
		/// </summary>
		public string GetDataType(DataColumn column)
		{
			switch (column.DataType.ToString())
			{
				case "System.Boolean":
					return "Boolean";
				case "System.Byte[]":
					return "Binary";
				case "System.Byte":
					return "TinyInt";
				case "System.DateTime":
					return "Date";
				case "System.Decimal":
					return "Decimal";
				case "System.Double":
					return "Double";
				case "System.Guid":
					return "Guid";
				case "System.Int16":
					return "SmallInt";
				case "System.Int32":
					return "Integer";
				case "System.Int64":
					return "BigInt";
				case "System.Object":
					return "Object";
				case "System.Single":
					return "Single";
				case "System.String":
					return "String";
			}
			return "**"; 
		}

		public string GetStringOfClassMap(DataTable table)
		{
			StringWriter sr = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(sr);
			this.WriteClassMap(writer,table);
			writer.Flush();
			writer.Close();
			string returnValue=sr.ToString();
			sr.Close();
			// Removes the line break that WriteClassMap writes before the class element, so the
			// returned text starts with two spaces.
			return returnValue.Replace("\r\n  <cla", "  <cla");
		}
		
		public void WriteClassMap(XmlTextWriter writer,DataTable dt)
		{
			// A table is written when Active is absent or true, and Active is then reset to null;
			// a non-bool Active makes the cast throw.
			if(dt.ExtendedProperties["Active"]==null||(bool)dt.ExtendedProperties["Active"])
			{
				string spaces="  ";
				writer.WriteString("\r\n"+spaces);
				writer.WriteStartElement("class");
				// ClassName must be present, or ToString is called on null and throws.
				writer.WriteAttributeString("name",dt.ExtendedProperties["ClassName"].ToString());
				writer.WriteAttributeString("table",dt.TableName);
				writer.WriteAttributeString(DATABASE,databaseName);

				spaces+="  ";
				for(int i=0;i<dt.Columns.Count;i++)
				{
					writer.WriteString("\r\n"+spaces);
					writer.WriteStartElement("attribute");
					// The caption is used as the attribute name; ColumnName is used only when the
					// caption is empty.
					if(dt.Columns[i].Caption!="")
						writer.WriteAttributeString("name",dt.Columns[i].Caption);
					else
						writer.WriteAttributeString("name",dt.Columns[i].ColumnName);
					writer.WriteAttributeString("column",dt.Columns[i].ColumnName);
					writer.WriteAttributeString("type",this.GetDataType(dt.Columns[i]));
					if(dt.Columns[i].AutoIncrement)
						writer.WriteAttributeString("increment","true");
					if(dt.Columns[i].ExtendedProperties["Key"]!=null)
						writer.WriteAttributeString("key",dt.Columns[i].ExtendedProperties["Key"].ToString());
					writer.WriteEndElement();
				}
				writer.WriteString("\r\n  ");
				writer.WriteEndElement();
				dt.ExtendedProperties["Active"]=null;
			}
		}

		private void WriteClassMapFile(string mapFile)
		{
			XmlTextWriter writer = new XmlTextWriter(mapFile,System.Text.Encoding.UTF8);
			try
			{
				writer.WriteStartDocument();
			
			
				writer.WriteStartElement(MAP);
			
			
				for(int i=0;i<this.ds.Tables.Count;i++)
				{
					this.WriteClassMap(writer,this.ds.Tables[i]);
				}
			
				writer.Flush();
			}
			finally
			{
				writer.Close();
			}
		}

		public void WriteConfig()
		{
			this.WriteDatabaseInformation();
		}


		private void WriteDatabaseInformation()
		{
			XmlTextWriter writer=null;

			try
			{
				writer=new XmlTextWriter(this.dbXmlFile,System.Text.Encoding.UTF8);
				writer.WriteStartDocument();
				writer.WriteStartElement(MAP);

				char[] delimiters={';','='};
				// For example, "Data Source=srv;Initial Catalog=db" splits into four parts and
				// gives two pairs; a trailing ';' leaves an odd part, which is dropped. Keys keep
				// any spaces around them.
				string[] ss=this.setting.DBSrc.Replace("\r\n","").Split(delimiters);
				System.Collections.Hashtable ht=new Hashtable();
				int odd=ss.Length%2;
				for(int i=0;i<ss.Length-odd;i++)
				{
					// The prefix ++i reads the value and moves past it, so each pass consumes one
					// name/value pair; a repeated name makes Hashtable.Add throw.
					ht.Add(ss[i],ss[++i]);
				}
				// This call also writes the class map, so DataSet must be non-null here.
				this.WriteRelationalDatabase(writer,ht,setting.DBType);

				writer.WriteString("\r\n  ");
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				if(writer!=null)
				{
					writer.Flush();
					writer.Close();
				}
			}
		}
		private void WriteRelationalDatabase(XmlTextWriter writer,Hashtable ht,string type)
		{
			string spaces="  ";
			writer.WriteString("\r\n"+spaces);
			writer.WriteStartElement(DATABASE);
			// The lookup is case- and space-sensitive, so " Initial Catalog" after "; " is not
			// found and the placeholder name stays.
			if(ht["Initial Catalog"]!=null)
			{
				databaseName=ht["Initial Catalog"].ToString();
				writer.WriteAttributeString("name",ht["Initial Catalog"].ToString());
			}
			else
				writer.WriteAttributeString("name","databaseMapName");
			writer.WriteAttributeString("type",type);
			spaces+="  ";
			
			// Hashtable key order is not defined, so parameters may not follow the connection
			// string's order.
			foreach(string parameter in ht.Keys)
			{
				writer.WriteString("\r\n"+spaces);
				writer.WriteStartElement("parameter");
				writer.WriteAttributeString("name",parameter);
				writer.WriteAttributeString("value",ht[parameter].ToString());
				writer.WriteEndElement();
			}
			
			writer.WriteString("\r\n"+spaces);
			
			writer.WriteStartElement("classMapFile");
			writer.WriteAttributeString("path","ClassMap.xml");
			writer.WriteEndElement();

			// The class map is written beside the database file: the folder keeps its last
			// separator, "\\" or "/", and a plain file name has none.
			string sFolder=this.dbXmlFile.Substring(0,this.dbXmlFile.LastIndexOfAny(new char[]{'\\','/'})+1);
			// For example, "C:\cfg\db.xml" gives "C:\cfg\ClassMap.xml", and "db.xml" gives
			// "ClassMap.xml" in the current folder.
			this.WriteClassMapFile(sFolder+"ClassMap.xml");

				
		}

		#region get set
		/// <summary>
		/// Each table in this DataSet becomes a class element when WriteConfig runs.
		/// </summary>
		public DataSet DataSet
		{
			get{return ds;}
			set{ds=value;}
		}
		#endregion get set
	}
}
