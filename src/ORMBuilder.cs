using System;
using System.CodeDom;
using CodeNamespace = System.CodeDom.CodeNamespace;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using System.Data;
using System.Reflection;
using MyAddins.Enums;
using EnvDTE;
using Microsoft.Win32;


namespace MyAddins
{
	/// <summary>
	/// ORMBuilder 的摘要描述。
	/// </summary>
	public class ORMBuilder
	{
		/// <summary>
		/// Target of AddFromFile; only the three-argument constructor sets it, so the parameterless
		/// one leaves it null.
		/// </summary>
		private Project project;
		/// <summary>
		/// Read by CreateEntityClassFile and by GenerateActionCodeFor for flags and namespaces;
		/// replaced by the constructor or by getactionclass.
		/// </summary>
		private Setting setting=new Setting();
		/// <summary>
		/// Prefix joined directly to the class name with no separator, so it must end with one:
		/// "gen/" and class "User" give "gen/User.cs".
		/// </summary>
		private string filepath=string.Empty;
		public ORMBuilder(Setting setting,ref Project project,string  filepath)
		{
			this.setting = setting;
			this.filepath=filepath;
			this.project = project;
		}
		public ORMBuilder()
		{}

		/// <summary>
		/// Picks extension and generator from setting.Language, then writes the entity file if
		/// BFile[0] and the Action file if BFile[1]. If Language is neither "C#.Net" nor "VB.Net",
		/// the extension stays empty and cp stays CSharp, so "User" is written as a file named
		/// "User" holding C# code.
		/// </summary>
		public string CreateEntityClassFile(DataTable table)
		{
			string className=table.ExtendedProperties["ClassName"].ToString();
			//創建實體類
			string fileExtName=string.Empty;
			CodeProviderEnum cp = CodeProviderEnum.CSharp ;
			if(setting.Language == "C#.Net")
			{
				fileExtName=".cs";
				cp=CodeProviderEnum.CSharp;
			}
			else if(setting.Language == "VB.Net" )
			{
				fileExtName=".vb";
				cp=CodeProviderEnum.VB;
			}
			if(setting.BFile[0])
			{
				string file=filepath + className + fileExtName;
				// FileMode.Create overwrites any existing file of that name.
				TextWriter textWriter=new StreamWriter(new FileStream(file,FileMode.Create));
				try
				{
					GenerateCodeFor(textWriter,table,setting.EntityNameSpace,setting.UsingNameSpaces,cp);
				}
				finally
				{
					// Closing in finally flushes the text and frees the file even if generation
					// throws; an exception then skips AddFromFile, so a failed file is not added
					// to the project.
					textWriter.Close();
				}
				project.ProjectItems.AddFromFile(file);
			}
			if(setting.BFile[1])
			{
				//创建实体业务逻辑类
				string actionfile=filepath + className + "Action"+ fileExtName;
				// Same scheme with "Action" appended, e.g. "gen/UserAction.cs".
				TextWriter textWriter=new StreamWriter(new FileStream(actionfile,FileMode.Create));
				try
				{
					GenerateActionCodeFor(textWriter,table,setting.EntityActionNameSpace,setting.UsingNameSpaces,cp);
				}
				finally
				{
					textWriter.Close();
				}
				project.ProjectItems.AddFromFile(actionfile);
			}
			return className;
		}

		/// <summary>
		/// Returns the entity code as text using the passed setting only; this.setting is left
		/// unchanged.
		/// </summary>
		public string getclass(DataTable dataTable,Setting setting)
		{
			System.IO.StringWriter stringWriter=new System.IO.StringWriter();
			GenerateCodeFor(stringWriter,dataTable,setting.EntityNameSpace,setting.UsingNameSpaces,Setting.LanguageToEnum(setting.Language));
			return stringWriter.ToString();
		}

		/// <summary>
		/// Unlike getclass, this replaces this.setting, so a later CreateEntityClassFile on the
		/// same instance uses the passed setting.
		/// </summary>
		public string getactionclass(DataTable dataTable,Setting setting)
		{
			System.IO.StringWriter stringWriter=new System.IO.StringWriter();
			// The passed setting chooses the methods and imports, and the text version of the
			// Action class lands in EntityActionNameSpace, as the file does.
			this.setting=setting;
			GenerateActionCodeFor(stringWriter,dataTable,setting.EntityActionNameSpace,setting.UsingNameSpaces,Setting.LanguageToEnum(setting.Language));
			return stringWriter.ToString();
		}

		/// <param name="nameSpace">命名空间</param>
		/// <param name="usingNameSpaces">引用命名空间</param>
		/// <param name="cpe">语言</param>
		private void GenerateCodeFor(TextWriter textWriter,DataTable table,string nameSpace,System.Collections.ArrayList usingNameSpaces, CodeProviderEnum cpe)
		{ 
			// Stays null for any other enum value, in which case the generate call at the end
			// throws.
			ICodeGenerator codeGen = null; 
			if(cpe == CodeProviderEnum.CSharp) 
			{ 
				codeGen = new CSharpCodeProvider().CreateGenerator(); 
			} 
			else if(cpe == CodeProviderEnum.VB) 
			{ 
				codeGen = new VBCodeProvider().CreateGenerator(); 
			} 
          
			//建立编译单元 
			CodeCompileUnit compileUnit = new CodeCompileUnit(); 
          
			//命名空间 
			CodeNamespace nspace = new CodeNamespace(nameSpace); 
			// One namespace holds all imports and the single generated class.
			compileUnit.Namespaces.Add(nspace); 
          
			//引用环境类 
			foreach (string name in usingNameSpaces) 
			{
				// Each UsingNameSpaces entry becomes a using (C#) or Imports (VB) line.
				nspace.Imports.Add(new CodeNamespaceImport(name)); 
			}
			
			//创建类型 
			string className=table.ExtendedProperties["ClassName"].ToString(); 
			// Both "ClassName" and "Comments" must be present; a missing one is null and its
			// ToString throws NullReferenceException.
			CodeTypeDeclaration classType=new CodeTypeDeclaration(className); 
			classType.IsClass=true; 
			// The base type is given by name only, so it resolves through the imports in the
			// generated code.
			classType.BaseTypes.Add("EntityObject"); 
			classType.TypeAttributes =TypeAttributes.Public; 
			classType.Comments.Add(new CodeCommentStatement("<summary>" + table.ExtendedProperties["Comments"].ToString()  + "</summary>",true));
			nspace.Types.Add(classType); 
          
			//生成属性（字符串常量） 
			CodeMemberField prop; 
			// One public string constant per column holding the column caption: caption "UserName"
			// yields const __USERNAME = "UserName".
			for(int ii=0;ii<table.Columns.Count;ii++) 
			{
				prop=new CodeMemberField(); 
				prop.Name ="__" + table.Columns[ii].Caption.ToUpper();
				if (prop.Name == table.Columns[ii].Caption)
				{
					prop.Name = prop.Name + "_";
				}
				prop.InitExpression =new CodePrimitiveExpression(table.Columns[ii].Caption); 
				prop.Attributes=MemberAttributes.Public | MemberAttributes.Const ; 
				prop.Type=new CodeTypeReference(typeof(string)); 
				CodeCommentStatement comment = new CodeCommentStatement("<summary>" + table.Columns[ii].Caption + "</summary>",true);
				prop.Comments.Add(comment);
				classType.Members.Add(prop); 
			}

			//生成域 
			for (int ii=0;ii<table.Columns.Count ;ii++) 
			{ 
				// Backing field "m_" + caption, typed with the column's DataType.
				prop=new CodeMemberField(); 
				prop.Name="m_" + table.Columns[ii].Caption ; 
				prop.Attributes =MemberAttributes.Private | MemberAttributes.Final ; 
				prop.Type =new CodeTypeReference(table.Columns[ii].DataType); 
				if (table.Columns[ii].DataType.ToString() == "System.DateTime")
				{
					// CodeVariableReferenceExpression emits its name verbatim, so this text
					// becomes the initializer as written.
					prop.InitExpression=new CodeVariableReferenceExpression ("new DateTime(1900,1,1)");
				}
				if (table.Columns[ii].DataType.ToString() == "System.String")
				{
					prop.InitExpression = new CodeSnippetExpression("String.Empty");
				}
				if (table.Columns[ii].DataType.ToString() == "System.Int32")
				{
					// Only DateTime, String and Int32 get initializers; other types start at the
					// language default.
					prop.InitExpression = new CodeSnippetExpression("-1");
				}
				
				classType.Members.Add(prop); 
			}
			//生成构造函数 
			CodeConstructor constr=new CodeConstructor(); 
			// Public parameterless constructor, which the generated Action methods call through
			// "new".
			constr.Name=className; 
			constr.ReturnType=null; 
			constr.Attributes=MemberAttributes.Public; 
			classType.Members.Add(constr);

				//生成字段属性
				for (int ii=0;ii<table.Columns.Count; ii++) 
				{ 
					// Public property per column named by the caption, reading and writing the
					// matching m_ field; the "__" and "m_" prefixes keep the three member names
					// apart.
					CodeMemberProperty cmp=new CodeMemberProperty(); 
					cmp.Name=table.Columns[ii].Caption ; 
					cmp.Attributes=MemberAttributes.Public | MemberAttributes.Final ; 
					cmp.Type =new CodeTypeReference(table.Columns[ii].DataType); 
					cmp.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),"m_"+ table.Columns[ii].Caption))); 
					cmp.SetStatements.Add(new CodeAssignStatement( 
						new CodeFieldReferenceExpression(new CodeThisReferenceExpression(),"m_" + table.Columns[ii].Caption),new CodeArgumentReferenceExpression("value"))); 
					CodeCommentStatement comment = new CodeCommentStatement("<summary>属性" + cmp.Name + " </summary>",true);
					cmp.Comments.Add(comment);
					classType.Members.Add(cmp); 
				} 

				CodeGeneratorOptions options=new CodeGeneratorOptions(); 
				options.BlankLinesBetweenMembers=true; 
				// "C" style puts braces on their own lines.
				options.BracingStyle="C";//Use C# brace style

				// Writes to the caller's writer without closing it; CreateEntityClassFile closes
				// it, the string versions read it.
				codeGen.GenerateCodeFromCompileUnit(compileUnit,textWriter,options); 


		}

		/// <summary>
		/// Builds the static Action class: a private constructor plus one method group per enabled
		/// BAction flag (0 Save, 1 Update, 2 Delete(obj), 3 Delete by key, 4 Get by key, 5 get
		/// all). Each body is mostly snippet text that calls members of the entity and of
		/// RetrieveCriteria.
		/// </summary>
		private void GenerateActionCodeFor(TextWriter textWriter,DataTable table,string nameSpace,System.Collections.ArrayList usingNameSpaces, CodeProviderEnum cpe)
		{ 
			ICodeGenerator codeGen = null; 
			if(cpe == CodeProviderEnum.CSharp) 
			{ 
				codeGen = new CSharpCodeProvider().CreateGenerator(); 
			} 
			else if(cpe == CodeProviderEnum.VB) 
			{ 
				codeGen = new VBCodeProvider().CreateGenerator(); 
			} 
          
			//建立编译单元 
			CodeCompileUnit compileUnit = new CodeCompileUnit(); 
          
			//命名空间 
			CodeNamespace nspace = new CodeNamespace(nameSpace); 
			compileUnit.Namespaces.Add(nspace); 
          
			//引用环境类 
			foreach (string name in usingNameSpaces) 
			{
				nspace.Imports.Add(new CodeNamespaceImport(name)); 
			}
			// Imports the entity namespace, taken from this.setting, only when it differs, so the
			// Action class can name the entity type without qualification.
			if (setting.EntityNameSpace != setting.EntityActionNameSpace)
			{
				nspace.Imports.Add(new CodeNamespaceImport(setting.EntityNameSpace));
			}
			//创建类型 
			string className=table.ExtendedProperties["ClassName"].ToString(); 
			string classActionName = className + "Action";
			CodeTypeDeclaration classType=new CodeTypeDeclaration(classActionName); 
			classType.IsClass=true; 
			classType.Comments.Add(new CodeCommentStatement(classActionName + "操作类",true)); 
			nspace.Types.Add(classType); 
			// Public and sealed, and with the private constructor below nothing outside can create
			// an instance; only the static methods are used.
			classType.TypeAttributes =TypeAttributes.Public | TypeAttributes.Sealed ; 
			
			//生成构造函数 
			CodeConstructor constr=new CodeConstructor(); 
			constr.Name=classActionName; 
			constr.ReturnType=null; 
			constr.Attributes=MemberAttributes.Private; 
			classType.Members.Add(constr);

			//添加实体方法
			if(setting.BAction[0])
			{
				CodeMemberMethod memberAdd=new CodeMemberMethod();
				CodeCommentStatement commentAdd = new CodeCommentStatement("<summary>添加实体方法</summary>",true);
				memberAdd.Comments.Add(commentAdd);
				memberAdd.Name="Save"; 
				memberAdd.Attributes=MemberAttributes.Public | MemberAttributes.Static; 
				memberAdd.ReturnType=null;
				memberAdd.Parameters.Add(new CodeParameterDeclarationExpression(className,"obj"));
				// Statements.Add with an expression wraps it in an expression statement, so this
				// emits "obj.Save();".
				CodeExpression exp = new CodeSnippetExpression("obj.Save()");
				memberAdd.Statements.Add(exp);
				classType.Members.Add(memberAdd);
			}
			//编辑实体方法
			if(setting.BAction[1])
			{
				CodeMemberMethod memberEdit=new CodeMemberMethod();
				CodeCommentStatement commentEdit = new CodeCommentStatement("<summary>编辑实体方法</summary>",true);
				memberEdit.Comments.Add(commentEdit);
				memberEdit.Name="Update"; 
				memberEdit.Attributes=MemberAttributes.Public | MemberAttributes.Static; 
				memberEdit.ReturnType=null;
				memberEdit.Parameters.AddRange(new CodeParameterDeclarationExpression[]{new CodeParameterDeclarationExpression(className,"obj")});
				// Sets IsPersistent to true before the same Save call the Save method makes.
				memberEdit.Statements.AddRange(
					new CodeStatement[]{
										   new CodeExpressionStatement(new CodeSnippetExpression("obj.IsPersistent = true")),
										   new CodeExpressionStatement(new CodeSnippetExpression("obj.Save()")) }); 
				
				classType.Members.Add(memberEdit);
			}

			//删除实体方法
			if(setting.BAction[2])
			{
				CodeMemberMethod memberDel =new CodeMemberMethod();
				CodeCommentStatement commentDel = new CodeCommentStatement("<summary>删除实体方法</summary>",true);
				memberDel.Comments.Add(commentDel);
				memberDel.Name="Delete"; 
				memberDel.Attributes=MemberAttributes.Public | MemberAttributes.Static ; 
				memberDel.ReturnType=null;
				memberDel.Parameters.Add(new CodeParameterDeclarationExpression(className,"obj"));
				CodeExpression exp=new CodeSnippetExpression("obj.Delete()");
				memberDel.Statements.Add(exp);
				classType.Members.Add(memberDel);
			}

			//根据主键删除实体
			if(setting.BAction[3])
			{
				CodeMemberMethod memberDelByKey =new CodeMemberMethod();
				CodeCommentStatement commentdelbyKey = new CodeCommentStatement("<summary>根据主键删除一个实体</summary>",true);
				memberDelByKey.Comments.Add(commentdelbyKey);
				// Shares the name "Delete" with the BAction[2] method; the overloads differ by
				// parameter list (key columns versus one entity object).
				memberDelByKey.Name="Delete"; 
				memberDelByKey.Attributes=MemberAttributes.Public | MemberAttributes.Static ; 
				memberDelByKey.ReturnType=null;			
				memberDelByKey.Statements.Add( 
					new CodeVariableDeclarationStatement(className,"obj",new CodeObjectCreateExpression(className,new CodeExpression[]{}))); 
				CodeExpression exp;
				// Each key column adds a parameter and an assignment: key "Id" of Int32 gives
				// Delete(int Id) with obj.Id=Id. With no key columns the method takes no
				// parameters.
				for (int ii=0;ii<table.Columns.Count;ii++)
				{ 
					if (table.Columns[ii].ExtendedProperties["Key"]!=null)
					{
						memberDelByKey.Parameters.Add(new  CodeParameterDeclarationExpression(table.Columns[ii].DataType,table.Columns[ii].Caption)); 
						exp =new CodeSnippetExpression("obj." + table.Columns[ii].Caption + "=" + table.Columns[ii].Caption);
						memberDelByKey.Statements.Add(exp); 
					}
				}
				// Deletes through the entity itself, as the Delete(obj) overload does, so it does
				// not depend on BAction[2].
				exp =new CodeSnippetExpression("obj.Delete()");
				memberDelByKey.Statements.Add(exp);
				classType.Members.Add(memberDelByKey);
			}

			//取得实体
			if(setting.BAction[4])
			{
				CodeMemberMethod memberGetByKey =new CodeMemberMethod();
				CodeCommentStatement commentGetbyKey = new CodeCommentStatement("<summary>根据主键获取一个实体</summary>",true);
				memberGetByKey.Comments.Add(commentGetbyKey);
				// Named after the class, e.g. "GetUser", and built like the key Delete above.
				memberGetByKey.Name="Get" + className; 
				memberGetByKey.Attributes=MemberAttributes.Public | MemberAttributes.Static ; 
				memberGetByKey.ReturnType=new CodeTypeReference(className);			
				memberGetByKey.Statements.Add(new CodeVariableDeclarationStatement(className,"obj",new CodeObjectCreateExpression(className,new CodeExpression[]{}))); 
				CodeExpression exp;
				for (int ii=0;ii<table.Columns.Count;ii++)
				{ 
					if (table.Columns[ii].ExtendedProperties["Key"]!=null)
					{
						memberGetByKey.Parameters.Add(new  CodeParameterDeclarationExpression(table.Columns[ii].DataType,table.Columns[ii].Caption)); 
						exp =new CodeSnippetExpression("obj." + table.Columns[ii].Caption + "=" + table.Columns[ii].Caption);
						memberGetByKey.Statements.Add(exp); 
					}
				}
				// After Retrieve, returns obj if obj.IsPersistent is true and null otherwise; that
				// condition text is also emitted verbatim.
				exp =new CodeSnippetExpression("obj.Retrieve()");
				memberGetByKey.Statements.Add(exp);
				CodeStatement[] st=new CodeStatement[]{new CodeMethodReturnStatement(new CodeSnippetExpression("obj"))};
				CodeStatement[] sf=new CodeStatement[]{new CodeMethodReturnStatement(new CodePrimitiveExpression(null))};
				CodeConditionStatement condition=new CodeConditionStatement(new CodeVariableReferenceExpression("obj.IsPersistent"), st,sf); 
				memberGetByKey.Statements.Add(condition); 

				classType.Members.Add(memberGetByKey);
			}
			//获取所有实体
			if(setting.BAction[5])
			{
				CodeMemberMethod memberGetAsArray =new CodeMemberMethod();
				CodeCommentStatement commentGetAsArray = new CodeCommentStatement("<summary>获取所有实体(EntityContainer)</summary>",true);
				memberGetAsArray.Comments.Add(commentGetAsArray);
				memberGetAsArray.Name="Get"+ className +"AsArray"; 
				memberGetAsArray.Attributes=MemberAttributes.Public | MemberAttributes.Static ; 
				// Returns all entities through a RetrieveCriteria built from typeof(the entity
				// class).
				memberGetAsArray.ReturnType=new CodeTypeReference("EntityContainer");
				memberGetAsArray.Statements.Add(new CodeVariableDeclarationStatement("RetrieveCriteria",
					"rc",new CodeObjectCreateExpression("RetrieveCriteria",new CodeTypeOfExpression(className)))); 
				
				memberGetAsArray.Statements.Add(new CodeMethodReturnStatement(new CodeSnippetExpression("rc.AsEntityContainer()")));

				classType.Members.Add(memberGetAsArray);
				
				
				// The DataTable variant is emitted under the same flag, so both methods appear
				// together or not at all.
				CodeMemberMethod memberGetAsTable =new CodeMemberMethod();
				CodeCommentStatement commentGetAsTable = new CodeCommentStatement("<summary>获取所有实体(DataTable)</summary>",true);
				memberGetAsTable.Comments.Add(commentGetAsTable);
				memberGetAsTable.Name="Get"+ className +"AsTable"; 
				memberGetAsTable.Attributes=MemberAttributes.Public | MemberAttributes.Static ; 
				memberGetAsTable.ReturnType=new CodeTypeReference("DataTable"); 
				memberGetAsTable.Statements.Add(new CodeVariableDeclarationStatement("RetrieveCriteria",
					"rc",new CodeObjectCreateExpression("RetrieveCriteria",new CodeTypeOfExpression(className)))); 
				memberGetAsTable.Statements.Add(new CodeMethodReturnStatement(new CodeSnippetExpression("rc.AsDataTable()"))); 

				classType.Members.Add(memberGetAsTable);

			}

			CodeGeneratorOptions options=new CodeGeneratorOptions(); 
			options.BlankLinesBetweenMembers=true; 
			options.BracingStyle="C";//Use C# brace style
			codeGen.GenerateCodeFromCompileUnit(compileUnit,textWriter,options); 
		}


	}
}
