/*
 * Generates source code with System.CodeDom from the tables of a DataSet, as C# or VB.NET. It
 * builds two classes. The first is an abstract DataProvider with one abstract member per chosen
 * action and static methods that map reader rows to entities. The second is a SqlDataProvider that
 * derives from it and does each action through a stored procedure. A table takes part only when
 * its "Active" extended property is true, and its "ClassName" property names the entity type, the
 * methods and the procedures. WriteCode writes both classes to files in the project, while
 * getclass and getactionclass return the same text, and every path reads the instance's setting
 * field.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.CodeDom;
using CodeNamespace = System.CodeDom.CodeNamespace;
using System.CodeDom.Compiler;
using EnvDTE;
using Microsoft.CSharp;
using Microsoft.VisualBasic;

namespace MyAddins
{
    /// <summary>
    /// One instance serves either file output, through the three-argument constructor and
    /// WriteCode, or string output, through getclass and getactionclass, which replace the setting
    /// before generating.
    /// </summary>
    public class DBProvider
    {
        #region Property

        /// <summary>
        /// The EnvDTE project that WriteCode adds the written files to; it stays null after the
        /// parameterless constructor, so only the three-argument constructor prepares an instance
        /// for WriteCode.
        /// </summary>
        Project project;
        /// <summary>
        /// Starts as a fresh Setting so the field is never null; the constructor or
        /// getclass/getactionclass replace it, and both generators read their flags and namespaces
        /// from whatever it holds when they run.
        /// </summary>
        Setting setting = new Setting();
        /// <summary>
        /// Joined to the file name with plain string concatenation and no separator, so it must
        /// carry its own trailing separator: "Gen/" gives "Gen/DataProvider.cs", while "Gen" would
        /// give "GenDataProvider.cs".
        /// </summary>
        string filepath = string.Empty;
        /// <summary>
        /// Public so a caller can fill it with the tables to generate before calling WriteCode, the
        /// only method that reads this field; getclass and getactionclass take their DataSet as an
        /// argument instead.
        /// </summary>
        public DataSet dataSet = new DataSet();

        #endregion

        #region Constructor

        /// <summary>
        /// Only the value the ref argument holds at construction is kept in the field; later
        /// assignments to the caller's variable are not seen here.
        /// </summary>
        public DBProvider(Setting setting, ref Project project, string filepath)
        {
            this.setting = setting;
            this.filepath = filepath;
            this.project = project;
        }
        /// <summary>
        /// Suits the string-returning methods, which bring their own Setting and DataSet; WriteCode
        /// on such an instance has no project or path to work with.
        /// </summary>
        public DBProvider()
        {
        }
        #endregion

        #region Method

        /// <summary>
        /// Generate source code
        /// </summary>
        public void WriteCode()
        {
            // Stays empty when Language is neither "C#.Net" nor "VB.Net"; the file names then have
            // no extension, while the code itself is C# through the default below.
            string strSourceFileExtension = string.Empty;
            // C# is the fallback language for any unrecognised Language value.
            Enums.CodeProviderEnum cpe=Enums.CodeProviderEnum.CSharp;

            // Set the code language
            if (setting.Language == "C#.Net")
            {
                strSourceFileExtension = ".cs";
                cpe = Enums.CodeProviderEnum.CSharp;
            }
            else if (setting.Language == "VB.Net")
            {
                strSourceFileExtension = ".vb";
                cpe = Enums.CodeProviderEnum.VB;
            }

            // generate DataProvider class
            if (setting.BFile[3])
            {
                // FileMode.Create overwrites an existing file of the same name, so a second run
                // replaces the earlier generated DataProvider.
                string targetFile = filepath + "DataProvider" + strSourceFileExtension;
                TextWriter Writer = new StreamWriter(new FileStream(targetFile, FileMode.Create));
                // The writer is closed before the file is added, so the project gets the fully
                // flushed file; it is closed as well when generation throws.
                try
                {
                    GenerateCodeFor(Writer, dataSet, setting.DBProviderNameSpace, setting.UsingNameSpaces, cpe);
                }
                finally
                {
                    Writer.Close();
                }
                project.ProjectItems.AddFromFile(targetFile);
            }

            // generate SqlDataProvider class
            if (setting.BFile[4])
            {
                // BFile[4] gates the SqlDataProvider file as BFile[3] gates DataProvider; the two
                // are independent, so one flag alone writes and adds just that file.
                string targetFile = filepath + "SqlDataProvider" + strSourceFileExtension;
                TextWriter Writer = new StreamWriter(new FileStream(targetFile, FileMode.Create));
                try
                {
                    // The action class goes into DBActionNameSpace while DataProvider goes into
                    // DBProviderNameSpace; the import rules inside each generator let the two
                    // classes see each other when those namespaces differ.
                    GenerateActionCodeFor(Writer, dataSet, setting.DBActionNameSpace, setting.UsingNameSpaces, cpe);
                }
                finally
                {
                    // Closed in finally so the file handle is released even when generation
                    // throws; the file is then added to the project only after a successful run.
                    Writer.Close();
                }
                project.ProjectItems.AddFromFile(targetFile);
            }

        }

        /// <summary>
        /// Returns the DataProvider source as a string and touches neither the file system nor the
        /// project, so the parameterless constructor is enough for it.
        /// </summary>
        public string getclass(DataSet dataSet, Setting setting)
        {
            StringWriter Writer = new StringWriter();
            // The passed setting becomes the instance's own, and the class is placed in
            // DBProviderNameSpace, as WriteCode does.
            this.setting = setting;
            this.GenerateCodeFor(Writer, dataSet, setting.DBProviderNameSpace, setting.UsingNameSpaces, Setting.LanguageToEnum(setting.Language));
            // The StringWriter holds the whole generated compile unit, namespace and imports
            // included.
            return Writer.ToString();
        }

        /// <summary>
        /// Returns the SqlDataProvider source as a string, again without files or project.
        /// </summary>
        public string getactionclass(DataSet dataSet, Setting setting)
        {
            StringWriter Writer = new StringWriter();
            // As getclass, with DBActionNameSpace, as WriteCode uses for the same class.
            this.setting = setting;
            this.GenerateActionCodeFor(Writer, dataSet, setting.DBActionNameSpace, setting.UsingNameSpaces, Setting.LanguageToEnum(setting.Language));
            return Writer.ToString();
        }
        private void GenerateCodeFor(TextWriter textWriter, DataSet dataSet, string nameSpace, ArrayList usingNameSpaces, Enums.CodeProviderEnum cpe)
        {
            // Set the code language
            ICodeGenerator icg = null;
            // The generator comes from the CodeDom provider of the matching language; everything
            // below is language-neutral until the final print.
            if (cpe == Enums.CodeProviderEnum.CSharp)
            {
                icg = new CSharpCodeProvider().CreateGenerator();
            }
            else if (cpe == Enums.CodeProviderEnum.VB)
            {
                icg = new VBCodeProvider().CreateGenerator();
            }

            CodeCompileUnit compileUnit = new CodeCompileUnit();

            // Create NameSpace
            CodeNamespace nms = new CodeNamespace(nameSpace);
            compileUnit.Namespaces.Add(nms);

            // import namespace
            foreach (string usingNameSpace in usingNameSpaces)
            {
                // Each entry of usingNameSpaces becomes one import, in list order, with no check
                // for duplicates.
                nms.Imports.Add(new CodeNamespaceImport(usingNameSpace));
            }

            // The imports are decided from the instance's own setting field, which getclass and
            // getactionclass set to the Setting they are passed.
            if (setting.EntityNameSpace != setting.EntityActionNameSpace)
            {
                nms.Imports.Add(new CodeNamespaceImport(setting.EntityNameSpace));
            }

            // DBActionNameSpace is imported because the generated Instance method creates a
            // SqlDataProvider, which lives in that namespace.
            if (setting.DBActionNameSpace != setting.EntityNameSpace)
            {
                nms.Imports.Add(new CodeNamespaceImport(setting.DBActionNameSpace));
            }

            // Create DataProvider class
            string className = "DataProvider";
            CodeTypeDeclaration oClass = new CodeTypeDeclaration(className);
            oClass.IsClass = true;
            // Abstract, so callers cannot create it directly and obtain a concrete object through
            // the generated static Instance method instead.
            oClass.TypeAttributes = TypeAttributes.Abstract | TypeAttributes.Public;
            // The second argument true makes it a documentation comment, printed as a /// line in
            // C# and a ''' line in VB.
            oClass.Comments.Add(new CodeCommentStatement("<summary>数据抽象类,包括数据抽象方法与数据转换方法</summary>", true));
            nms.Types.Add(oClass);

            // set ConnectionString strSQL 
            CodeMemberField cmf = new CodeMemberField();
            cmf.Name = "ConnectionString";
            // The connection string is baked into the generated class as a string literal; every
            // CR-LF pair is removed so the literal stays on one line, e.g.
            // "Server=a;\r\nDatabase=b" becomes "Server=a;Database=b".
            cmf.InitExpression = new CodePrimitiveExpression( setting.DBSrc.Replace("\r\n", ""));
            cmf.Type = new CodeTypeReference(typeof(string));
            // Private and static, so only Instance reads it and every call of Instance passes the
            // same literal.
            cmf.Attributes = MemberAttributes.Static | MemberAttributes.Private;
            oClass.Members.Add(cmf);

            // instance SqlDataProvider
            CodeMemberMethod cmmins = new CodeMemberMethod();
            cmmins.Comments.Add(new CodeCommentStatement("<summary>实例化数据抽象类</summary>", true));
            cmmins.Name = "Instance";
            cmmins.Attributes = MemberAttributes.Static | MemberAttributes.Public;
            cmmins.ReturnType = new CodeTypeReference("DataProvider");
            // Emits a return of a new SqlDataProvider built from ConnectionString and cast to
            // DataProvider, so the generated DataProvider compiles only together with the
            // generated SqlDataProvider.
            cmmins.Statements.Add(new CodeMethodReturnStatement(
                new CodeCastExpression("DataProvider", new CodeObjectCreateExpression("SqlDataProvider", new CodeVariableReferenceExpression("ConnectionString")))
                ));
            oClass.Members.Add(cmmins);

            // function
            foreach (DataTable dtbl in dataSet.Tables)
            {
                // Convert.ToBoolean turns a missing "Active" entry (null) into false, so such
                // tables are skipped; a string value has to read as true or false, otherwise the
                // conversion throws.
                if (Convert.ToBoolean(dtbl.ExtendedProperties["Active"]))
                {
                    // Save
                    if (setting.BAction[0])
                    {
                        // The BAction flags map to actions by index: 0 Save, 1 Update, 2 Delete by
                        // entity, 3 Delete by key, 4 Get by key, 5 both get-all forms.
                        CodeMemberMethod cmmSave = new CodeMemberMethod();
                        cmmSave.Comments.Add(new CodeCommentStatement("<summary>保存" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体的抽象方法</summary>", true));
                        cmmSave.Name = "Save" + dtbl.ExtendedProperties["ClassName"].ToString();
                        // A null return type prints as a void method.
                        cmmSave.ReturnType = null;
                        cmmSave.Attributes = MemberAttributes.Public | MemberAttributes.Abstract;

                        // The entity travels as one parameter named obj whose type is the
                        // ClassName string, resolved in the generated code through the entity
                        // namespace import.
                        cmmSave.Parameters.AddRange(new CodeParameterDeclarationExpression[]
												 {
													 new CodeParameterDeclarationExpression(dtbl.ExtendedProperties["ClassName"].ToString(),"obj")
												 });


                        oClass.Members.Add(cmmSave);
                    }

                    // Update
                    if (setting.BAction[1])
                    {
                        CodeMemberMethod cmmUpdate = new CodeMemberMethod();
                        cmmUpdate.Comments.Add(new CodeCommentStatement("<summary>编辑" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体的抽象方法</summary>", true));
                        cmmUpdate.Name = "Update" + dtbl.ExtendedProperties["ClassName"].ToString();
                        cmmUpdate.ReturnType = null;
                        cmmUpdate.Attributes = MemberAttributes.Public | MemberAttributes.Abstract;

                        cmmUpdate.Parameters.AddRange(new CodeParameterDeclarationExpression[]
												 { 
													 new CodeParameterDeclarationExpression(dtbl.ExtendedProperties["ClassName"].ToString(),"obj") 
												 }
                            );


                        oClass.Members.Add(cmmUpdate);
                    }

                    // Delete
                    if (setting.BAction[2])
                    {
                        CodeMemberMethod cmmDelete = new CodeMemberMethod();
                        cmmDelete.Comments.Add(new CodeCommentStatement("<summary>删除" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体的抽象方法</summary>", true));
                        cmmDelete.Name = "Delete" + dtbl.ExtendedProperties["ClassName"].ToString();
                        cmmDelete.ReturnType = null;
                        cmmDelete.Attributes = MemberAttributes.Public | MemberAttributes.Abstract;

                        cmmDelete.Parameters.AddRange(new CodeParameterDeclarationExpression[]
												 { 
													 new CodeParameterDeclarationExpression(dtbl.ExtendedProperties["ClassName"].ToString(),"obj") 
												 }
                            );


                        oClass.Members.Add(cmmDelete);
                    }

                    // DeleteRecord, which Delete(obj) calls as well
                    if (setting.BAction[2] || setting.BAction[3])
                    {
                        // Same name as the Delete(obj) method, so the two are overloads told apart
                        // by parameters: BAction[2] yields both, BAction[3] alone yields only this
                        // one.
                        CodeMemberMethod cmmDelete = new CodeMemberMethod();
                        cmmDelete.Comments.Add(new CodeCommentStatement("<summary>通过主键删除一个" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体</summary>", true));
                        cmmDelete.Name = "Delete" + dtbl.ExtendedProperties["ClassName"].ToString();
                        cmmDelete.ReturnType = null;
                        cmmDelete.Attributes = MemberAttributes.Public | MemberAttributes.Abstract;
                        // Each column whose "Key" extended property is non-null becomes a
                        // parameter, in column order, named by its Caption and typed by its
                        // DataType; keys Id (Int32) and Code (String) give two parameters, Id then
                        // Code. A table with no key column gets a parameterless method.
                        foreach (DataColumn col in dtbl.Columns)
                        {
                            if (col.ExtendedProperties["Key"] != null)
                            {
                                cmmDelete.Parameters.AddRange(new CodeParameterDeclarationExpression[] 
												  { 
													  new CodeParameterDeclarationExpression(col.DataType, col.Caption) 
												  }
                                    );
                            }
                        }
                        oClass.Members.Add(cmmDelete);
                    }

                    // GetRecord
                    if (setting.BAction[4])
                    {
                        CodeMemberMethod cmmGet = new CodeMemberMethod();
                        cmmGet.Comments.Add(new CodeCommentStatement("<summary>通过主键获取一个" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体</summary>", true));
                        cmmGet.Name = "Get" + dtbl.ExtendedProperties["ClassName"].ToString();
                        // Returns the entity type; as an abstract member it gets no body.
                        cmmGet.ReturnType = new CodeTypeReference(dtbl.ExtendedProperties["ClassName"].ToString());
                        cmmGet.Attributes = MemberAttributes.Public | MemberAttributes.Abstract;
                        foreach (DataColumn col in dtbl.Columns)
                        {
                            if (col.ExtendedProperties["Key"] != null)
                            {
                                cmmGet.Parameters.AddRange(new CodeParameterDeclarationExpression[] 
										  {
											 new CodeParameterDeclarationExpression(col.DataType, col.Caption) 
										 }
                                    );
                            }
                        }

                        oClass.Members.Add(cmmGet);
                    }

                    // GetRecords as ArrayList
                    if (setting.BAction[5])
                    {
                        CodeMemberMethod cmmGetRecordsList = new CodeMemberMethod();
                        cmmGetRecordsList.Comments.Add(new CodeCommentStatement("<summary>获取所有" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体(ArrayList)</summary>", true));
                        // The AsArray suffix keeps this parameterless method apart from the
                        // key-based Get; it and the AsTable form share flag BAction[5], so they
                        // always come as a pair.
                        cmmGetRecordsList.Name = "Get" + dtbl.ExtendedProperties["ClassName"].ToString() + "AsArray";
                        cmmGetRecordsList.ReturnType = new CodeTypeReference("ArrayList");
                        cmmGetRecordsList.Attributes = MemberAttributes.Public | MemberAttributes.Abstract;
                        oClass.Members.Add(cmmGetRecordsList);
                    }

                    // GetRecords as DataTable
                    if (setting.BAction[5])
                    {
                        CodeMemberMethod cmmGetRecordsTable = new CodeMemberMethod();
                        cmmGetRecordsTable.Comments.Add(new CodeCommentStatement("<summary>获取所有" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体(DataTable)</summary>", true));
                        cmmGetRecordsTable.Name = "Get" + dtbl.ExtendedProperties["ClassName"].ToString() + "AsTable";
                        // Returns the name "DataTable", resolved in the generated code through the
                        // System.Data import that usingNameSpaces is expected to supply.
                        cmmGetRecordsTable.ReturnType = new CodeTypeReference("DataTable");
                        cmmGetRecordsTable.Attributes = MemberAttributes.Public | MemberAttributes.Abstract;
                        oClass.Members.Add(cmmGetRecordsTable);
                    }
                }
            }

            // O/R 转换方法
            foreach (DataTable dtbl in dataSet.Tables)
            {
                if (Convert.ToBoolean(dtbl.ExtendedProperties["Active"]))
                {
                    // Static, so SqlDataProvider, which derives from DataProvider, calls it by its
                    // bare name without an instance.
                    CodeMemberMethod cmmPopulate = new CodeMemberMethod();
                    {
                        cmmPopulate.Comments.Add(new CodeCommentStatement("<summary>" + dtbl.ExtendedProperties["ClassName"].ToString() + " O/R 转换</summary>", true));
                        // For ClassName "User" this gives PopulateUserFromIDataReader, taking an
                        // IDataReader named dr and returning a User.
                        cmmPopulate.Name = "Populate" + dtbl.ExtendedProperties["ClassName"].ToString() + "FromIDataReader";
                        cmmPopulate.ReturnType = new CodeTypeReference(dtbl.ExtendedProperties["ClassName"].ToString());
                        cmmPopulate.Attributes = MemberAttributes.Public | MemberAttributes.Static;
                        cmmPopulate.Parameters.AddRange(new CodeParameterDeclarationExpression[] { new CodeParameterDeclarationExpression("IDataReader", "dr") });

                        // The mapper starts from a new entity made with the parameterless
                        // constructor, so each entity class needs one.
                        CodeStatement cs = new CodeVariableDeclarationStatement
                            (
                            new CodeTypeReference(dtbl.ExtendedProperties["ClassName"].ToString()),
                            "tempObject",
                            new CodeObjectCreateExpression(dtbl.ExtendedProperties["ClassName"].ToString())
                            );
                        cmmPopulate.Statements.Add(cs);
                        // Every column, key or not, gets an assignment; its Caption serves both as
                        // the entity property name and as the reader column name, so the two must
                        // match.
                        foreach (DataColumn col in dtbl.Columns)
                        {
                            CodePropertyReferenceExpression propRef = new CodePropertyReferenceExpression(
                                new CodeVariableReferenceExpression("tempObject"),
                                col.Caption
                                );

                            CodeTypeReference colType = new CodeTypeReference(
                                col.DataType
                                );

                            // The reader value is cast directly to the column's .NET type. A NULL
                            // in a nullable column is skipped, so the property keeps its initial
                            // value.
                            cs = new CodeAssignStatement(
                                propRef,
                                new CodeCastExpression(
                                colType,
                                new CodeIndexerExpression(
                                new CodeVariableReferenceExpression("dr"),
                                new CodePrimitiveExpression(col.Caption)
                                )
                                )
                                );
                            // For a nullable column Email of type String this emits: if
                            // Convert.IsDBNull(dr["Email"]) equals false, set tempObject.Email to
                            // (string)dr["Email"]; a non-nullable column gets the bare cast, which
                            // throws on a DBNull value.
                            if (col.AllowDBNull)
                            {
                                cs = new CodeConditionStatement(new CodeBinaryOperatorExpression(
                                    new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(Convert)), "IsDBNull", new CodeIndexerExpression(new CodeVariableReferenceExpression("dr"), new CodePrimitiveExpression(col.Caption))),
                                    CodeBinaryOperatorType.ValueEquality,
                                    new CodePrimitiveExpression(false)), cs);
                            }
                            cmmPopulate.Statements.Add(cs);
                        }
                        // The return comes after all assignments, so the entity is handed back
                        // with every mapped column filled.
                        cmmPopulate.Statements.Add(new CodeMethodReturnStatement(new CodeVariableReferenceExpression("tempObject")));
                    }
                    oClass.Members.Add(cmmPopulate);
                }
            }

            // Create code
            CodeGeneratorOptions options = new CodeGeneratorOptions();
            // Adds a blank line between generated members.
            options.BlankLinesBetweenMembers = true;
            // The "C" bracing style puts each opening brace on its own line.
            options.BracingStyle = "C";

            // The code is written to textWriter only; closing it is the caller's task, which
            // WriteCode does in its finally block.
            icg.GenerateCodeFromCompileUnit(compileUnit, textWriter, options);
        }

        /// <summary>
        /// Builds the concrete SqlDataProvider, derived from DataProvider, in its own compile unit
        /// and prints it through the generator chosen by cpe. The class gets a connection string
        /// field set by its constructor, a private GetSqlConnection helper, and one override per
        /// action. The overrides follow the same BAction flags as the abstract declarations. Each
        /// action runs a stored procedure named from a prefix and the ClassName, opening the
        /// connection only around execution. Row mapping is left to the static Populate methods of
        /// the base class.
        /// </summary>
        private void GenerateActionCodeFor(TextWriter textWriter, DataSet dataSet, string nameSpace, ArrayList usingNameSpaces, Enums.CodeProviderEnum cpe)
        {
            // Set the code language
            ICodeGenerator icg = null;
            if (cpe == Enums.CodeProviderEnum.CSharp)
            {
                icg = new CSharpCodeProvider().CreateGenerator();
            }
            else if (cpe == Enums.CodeProviderEnum.VB)
            {
                icg = new VBCodeProvider().CreateGenerator();
            }

            // Code object
            CodeCompileUnit compileUnit = new CodeCompileUnit();

            // Create NameSpace
            CodeNamespace nms = new CodeNamespace(nameSpace);
            compileUnit.Namespaces.Add(nms);

            // import namespace
            foreach (string usingNameSpace in usingNameSpaces)
            {
                nms.Imports.Add(new CodeNamespaceImport(usingNameSpace));

            }
            // The same rule as in GenerateCodeFor decides whether the entity namespace is
            // imported.
            if (setting.EntityNameSpace != setting.EntityActionNameSpace)
            {
                nms.Imports.Add(new CodeNamespaceImport(setting.EntityNameSpace));
            }

            // DBProviderNameSpace is imported so the base class DataProvider resolves when it
            // lives apart from the entities.
            if (setting.DBProviderNameSpace != setting.EntityNameSpace)
            {
                nms.Imports.Add(new CodeNamespaceImport(setting.DBProviderNameSpace));
            }

            // Create SqlDataProvider Class
            string className = "SqlDataProvider";
            CodeTypeDeclaration oClass = new CodeTypeDeclaration(className);
            oClass.IsClass = true;
            // The base type is given by name only, so it resolves through the imports at compile
            // time of the generated code.
            oClass.BaseTypes.Add("DataProvider");
            oClass.TypeAttributes = TypeAttributes.Public;
            oClass.Comments.Add(new CodeCommentStatement("<summary>数据操作类,包括数据库操作方法</summary>", true));
            nms.Types.Add(oClass);



            // Create connectionString field
            CodeMemberField field = new CodeMemberField();
            field.Name = "connectionString";
            // The name "String.Empty" is printed as it stands, so the generated field reads as
            // initialised to String.Empty.
            field.InitExpression = new CodeVariableReferenceExpression("String.Empty");
            field.Type = new CodeTypeReference(typeof(string));
            oClass.Members.Add(field);

            // Contruct
            CodeConstructor constructor = new CodeConstructor();
            constructor.Name = className;
            constructor.ReturnType = null;
            constructor.Attributes = MemberAttributes.Public;
            // The parameter shares the field's name, which is why the assignment goes through
            // this; Instance in DataProvider passes its literal ConnectionString here.
            constructor.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(typeof(string)), "connectionString"));
            constructor.Statements.Add(
                new CodeAssignStatement(
                new CodePropertyReferenceExpression(
                new CodeThisReferenceExpression()
                , "connectionString")
                , new CodeVariableReferenceExpression(
                "connectionString")
                )
                );
            oClass.Members.Add(constructor);

            // Common
            CodeMemberMethod GetSqlConnection = new CodeMemberMethod();
            GetSqlConnection.Comments.Add(new CodeCommentStatement("<summary>获取Sql连接对象</summary>", true));
            GetSqlConnection.Name = "GetSqlConnection";
            GetSqlConnection.ReturnType = new CodeTypeReference("SqlConnection");
            // Private helper that every generated data method calls to obtain its connection.
            GetSqlConnection.Attributes = MemberAttributes.Private;
            {
                CodeTryCatchFinallyStatement ts = new CodeTryCatchFinallyStatement();
                // Emits a try returning a new SqlConnection over connectionString, with a catch
                // that throws a fresh Exception with a fixed message. The connection is only
                // created here and not opened; any failure of the SqlConnection constructor, such
                // as a malformed string, surfaces as that new exception.
                ts.TryStatements.Add(new CodeMethodReturnStatement(
                    new CodeObjectCreateExpression("SqlConnection", new CodeVariableReferenceExpression("connectionString"))
                    ));

                CodeCatchClause cc = new CodeCatchClause();
                cc.CatchExceptionType = new CodeTypeReference("Exception");
                cc.LocalName = "ex";
                cc.Statements.Add(new CodeThrowExceptionStatement(
                    new CodeObjectCreateExpression(new CodeTypeReference("Exception"), new CodeSnippetExpression("\"SQL连接字符串错误\""))
                    ));
                ts.CatchClauses.Add(cc);
                GetSqlConnection.Statements.Add(ts);
            }
            oClass.Members.Add(GetSqlConnection);

            // function operate
            foreach (DataTable dtbl in dataSet.Tables)
            {
                if (Convert.ToBoolean(dtbl.ExtendedProperties["Active"]))
                {
                    // Save
                    if (setting.BAction[0])
                    {
                        CodeMemberMethod cmmSave = new CodeMemberMethod();
                        cmmSave.Comments.Add(new CodeCommentStatement("<summary>保存" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体的数据操作方法</summary>", true));
                        cmmSave.Name = "Save" + dtbl.ExtendedProperties["ClassName"].ToString();
                        cmmSave.ReturnType = null;
                        // Override, so it implements the abstract SaveX declared in DataProvider
                        // with the same signature.
                        cmmSave.Attributes = MemberAttributes.Public | MemberAttributes.Override;

                        cmmSave.Parameters.AddRange(new CodeParameterDeclarationExpression[]
											 { 
												 new CodeParameterDeclarationExpression(dtbl.ExtendedProperties["ClassName"].ToString(),"obj") 
											 }
                            );

                        // The name "GetSqlConnection()" is printed as it stands, so the line reads
                        // as a call: SqlConnection myConnection = GetSqlConnection();.
                        cmmSave.Statements.Add(new CodeVariableDeclarationStatement("SqlConnection", "myConnection", new CodeVariableReferenceExpression("GetSqlConnection()")));
                        // The command text is "SP_Save" plus the ClassName, e.g. SP_SaveUser, and
                        // the command type is set to StoredProcedure right after.
                        cmmSave.Statements.Add(new CodeVariableDeclarationStatement("SqlCommand",
                            "myCommand",
                            new CodeObjectCreateExpression("SqlCommand",
                            new CodeSnippetExpression("\"SP_Save" + dtbl.ExtendedProperties["ClassName"].ToString() + "\""),
                            new CodeVariableReferenceExpression("myConnection" ))
                            ));
                        cmmSave.Statements.Add(new CodeAssignStatement(
                            new CodePropertyReferenceExpression(
                            new CodeVariableReferenceExpression("myCommand"), "CommandType"),
                            new CodeSnippetExpression("CommandType.StoredProcedure")));

                        // Only non-key columns become parameters here, so Save sends no key
                        // values; each snippet reads like myCommand.Parameters.Add("@Name",
                        // type).Value = obj.Name, with the type text taken from
                        // Setting.GetSqlDbType and the @-name built from the Caption, which must
                        // match the procedure's parameter.
                        foreach (DataColumn col in dtbl.Columns)
                        {
                            if (col.ExtendedProperties["Key"] == null)
                            {
                                cmmSave.Statements.Add(new CodeSnippetExpression("myCommand.Parameters.Add(\"@" + col.Caption + "\", " + Setting.GetSqlDbType(col, true) + ").Value = obj." + col.Caption));
                            }
                        }
                        // The connection is opened just before execution and closed right after,
                        // in a finally block.
                        CodeTryCatchFinallyStatement trySave = new CodeTryCatchFinallyStatement();
                        cmmSave.Statements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Open"));
                        trySave.TryStatements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myCommand"), "ExecuteNonQuery"));
                        trySave.FinallyStatements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Close"));
                        cmmSave.Statements.Add(trySave);

                        oClass.Members.Add(cmmSave);
                    }

                    // Update
                    if (setting.BAction[1])
                    {
                        CodeMemberMethod cmmUpdate = new CodeMemberMethod();
                        cmmUpdate.Comments.Add(new CodeCommentStatement("<summary>编辑" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体的数据操作方法</summary>", true));
                        cmmUpdate.Name = "Update" + dtbl.ExtendedProperties["ClassName"].ToString();
                        cmmUpdate.ReturnType = null;
                        cmmUpdate.Attributes = MemberAttributes.Public | MemberAttributes.Override;

                        cmmUpdate.Parameters.AddRange(new CodeParameterDeclarationExpression[]
												 { 
													 new CodeParameterDeclarationExpression(dtbl.ExtendedProperties["ClassName"].ToString(),"obj") 
												 }
                            );

                        cmmUpdate.Statements.Add(new CodeVariableDeclarationStatement("SqlConnection", "myConnection", new CodeVariableReferenceExpression("GetSqlConnection()")));
                        cmmUpdate.Statements.Add(new CodeVariableDeclarationStatement("SqlCommand",
                            "myCommand",
                            new CodeObjectCreateExpression("SqlCommand",
                            new CodeSnippetExpression("\"SP_Update" + dtbl.ExtendedProperties["ClassName"].ToString() + "\""),
                            new CodeVariableReferenceExpression("myConnection"))
                            ));
                        cmmUpdate.Statements.Add(new CodeAssignStatement(
                            new CodePropertyReferenceExpression(
                            new CodeVariableReferenceExpression("myCommand"), "CommandType"),
                            new CodeSnippetExpression("CommandType.StoredProcedure")));
                        // Unlike Save, every column, keys included, becomes a parameter of the
                        // SP_Update procedure.
                        foreach (DataColumn col in dtbl.Columns)
                        {
                            cmmUpdate.Statements.Add(new CodeSnippetExpression("myCommand.Parameters.Add(\"@" + col.Caption + "\", " + Setting.GetSqlDbType(col, true) + ").Value = obj." + col.Caption));
                        }

                        CodeTryCatchFinallyStatement tryUpdate = new CodeTryCatchFinallyStatement();
                        cmmUpdate.Statements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Open"));
                        tryUpdate.TryStatements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myCommand"), "ExecuteNonQuery"));
                        tryUpdate.FinallyStatements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Close"));
                        cmmUpdate.Statements.Add(tryUpdate);

                        oClass.Members.Add(cmmUpdate);
                    }

                    // Delete
                    if (setting.BAction[2])
                    {
                        CodeMemberMethod cmmDelete = new CodeMemberMethod();
                        cmmDelete.Comments.Add(new CodeCommentStatement("<summary>删除" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体的数据操作方法</summary>", true));
                        cmmDelete.Name = "Delete" + dtbl.ExtendedProperties["ClassName"].ToString();
                        cmmDelete.ReturnType = null;
                        // Override of the abstract DeleteX(obj); its body only forwards to the
                        // key-based overload, so the database work stays in one method.
                        cmmDelete.Attributes = MemberAttributes.Public | MemberAttributes.Override;
                        cmmDelete.Parameters.AddRange(new CodeParameterDeclarationExpression[] 	
											 { 
												 new CodeParameterDeclarationExpression(dtbl.ExtendedProperties["ClassName"].ToString(),"obj") 
											 }
                            );
                        // One call of the key-based Delete overload, which is generated with this
                        // method, passes the value of every key column.
                        CodeMethodInvokeExpression cmiDelete = new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "Delete" + dtbl.ExtendedProperties["ClassName"].ToString());
                        // Key values are passed in column order, the same order in which the
                        // key-based overload declares its parameters, since both loops walk
                        // dtbl.Columns; a User with key Id emits this.DeleteUser(obj.Id).
                        foreach (DataColumn col in dtbl.Columns)
                        {
                            if (col.ExtendedProperties["Key"] != null)
                            {
                                cmiDelete.Parameters.Add(new CodeSnippetExpression("obj." + col.Caption));
                            }
                        }
                        cmmDelete.Statements.Add(cmiDelete);
                        oClass.Members.Add(cmmDelete);
                    }

                    // DeleteRecord, which Delete(obj) calls as well
                    if (setting.BAction[2] || setting.BAction[3])
                    {
                        CodeMemberMethod cmmDelete = new CodeMemberMethod();
                        cmmDelete.Comments.Add(new CodeCommentStatement("<summary>通过主键删除一个" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体</summary>", true));
                        cmmDelete.Name = "Delete" + dtbl.ExtendedProperties["ClassName"].ToString();
                        cmmDelete.ReturnType = null;
                        // Override of the key-based abstract Delete declared in DataProvider under
                        // the same flags.
                        cmmDelete.Attributes = MemberAttributes.Public | MemberAttributes.Override;
                        foreach (DataColumn col in dtbl.Columns)
                        {
                            if (col.ExtendedProperties["Key"] != null)
                            {
                                cmmDelete.Parameters.AddRange(new CodeParameterDeclarationExpression[] 
												  { 
													  new CodeParameterDeclarationExpression(col.DataType,col.Caption) 
												  }
                                    );
                            }
                        }

                        cmmDelete.Statements.Add(new CodeVariableDeclarationStatement("SqlConnection", "myConnection", new CodeVariableReferenceExpression("GetSqlConnection()")));
                        cmmDelete.Statements.Add(new CodeVariableDeclarationStatement("SqlCommand", "myCommand",
                            new CodeObjectCreateExpression("SqlCommand", new CodeSnippetExpression("\"SP_Delete" + dtbl.ExtendedProperties["ClassName"].ToString() + "\""), new CodeVariableReferenceExpression("myConnection"))
                            ));
                        cmmDelete.Statements.Add(new CodeAssignStatement(
                            new CodePropertyReferenceExpression(
                            new CodeVariableReferenceExpression("myCommand"), "CommandType"),
                            new CodeSnippetExpression("CommandType.StoredProcedure")));


                        foreach (DataColumn col in dtbl.Columns)
                        {
                            if (col.ExtendedProperties["Key"] != null)
                            {
                                // The value comes straight from the method parameter of the same
                                // Caption, not from an entity, because this overload receives only
                                // key values.
                                cmmDelete.Statements.Add(new CodeSnippetExpression("myCommand.Parameters.Add(\"@" + col.Caption + "\", " + Setting.GetSqlDbType(col, true) + ").Value = " + col.Caption));
                            }
                        }

                        CodeTryCatchFinallyStatement tryDelete = new CodeTryCatchFinallyStatement();
                        cmmDelete.Statements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Open"));
                        tryDelete.TryStatements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myCommand"), "ExecuteNonQuery"));
                        tryDelete.FinallyStatements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Close"));
                        cmmDelete.Statements.Add(tryDelete);
                        oClass.Members.Add(cmmDelete);

                    }

                    // GetRecord
                    if (setting.BAction[4])
                    {
                        CodeMemberMethod cmmGet = new CodeMemberMethod();
                        cmmGet.Comments.Add(new CodeCommentStatement("<summary>通过主键获取一个" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体</summary>", true));
                        cmmGet.Name = "Get" + dtbl.ExtendedProperties["ClassName"].ToString();
                        cmmGet.ReturnType = new CodeTypeReference(dtbl.ExtendedProperties["ClassName"].ToString());
                        // Override of the abstract GetX, with key parameters built by the same
                        // column loop as in DataProvider.
                        cmmGet.Attributes = MemberAttributes.Public | MemberAttributes.Override;
                        foreach (DataColumn col in dtbl.Columns)
                        {
                            if (col.ExtendedProperties["Key"] != null)
                            {
                                cmmGet.Parameters.AddRange(new CodeParameterDeclarationExpression[] 
										  { 
											 new CodeParameterDeclarationExpression(col.DataType,col.Caption) 
										 }
                                    );
                            }
                        }

                        cmmGet.Statements.Add(new CodeVariableDeclarationStatement("SqlConnection", "myConnection", new CodeVariableReferenceExpression("GetSqlConnection()")));
                        cmmGet.Statements.Add(new CodeVariableDeclarationStatement("SqlCommand", "myCommand",
                            new CodeObjectCreateExpression("SqlCommand", new CodeSnippetExpression("\"SP_Get" + dtbl.ExtendedProperties["ClassName"].ToString() + "\""), new CodeVariableReferenceExpression("myConnection"))
                            ));
                        cmmGet.Statements.Add(new CodeAssignStatement(
                            new CodePropertyReferenceExpression(
                            new CodeVariableReferenceExpression("myCommand"), "CommandType"),
                            new CodeSnippetExpression("CommandType.StoredProcedure")));
                        // The local takes the lower-cased ClassName, so "User" gives a variable
                        // user, initialised to a new User before the query runs.
                        cmmGet.Statements.Add(new CodeVariableDeclarationStatement(dtbl.ExtendedProperties["ClassName"].ToString(), dtbl.ExtendedProperties["ClassName"].ToString().ToLower(), new CodeObjectCreateExpression(dtbl.ExtendedProperties["ClassName"].ToString())));
                        // Declared without a value outside the try so it stays in scope for the
                        // whole method.
                        cmmGet.Statements.Add(new CodeVariableDeclarationStatement("SqlDataReader", "reader"));
                        foreach (DataColumn col in dtbl.Columns)
                        {
                            if (col.ExtendedProperties["Key"] != null)
                            {
                                cmmGet.Statements.Add(new CodeSnippetExpression("myCommand.Parameters.Add(\"@" + col.Caption + "\", " + Setting.GetSqlDbType(col, true) + ").Value = " + col.Caption));
                            }
                        }

                        CodeTryCatchFinallyStatement tryGet = new CodeTryCatchFinallyStatement();
                        cmmGet.Statements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Open"));
                        tryGet.TryStatements.Add(new CodeAssignStatement(
                            new CodeVariableReferenceExpression("reader"),
                            new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myCommand"), "ExecuteReader")
                            ));

                        // Only the first row is read; when the procedure returns no row the fresh
                        // empty entity from above is returned rather than null.
                        tryGet.TryStatements.Add(new CodeConditionStatement(
                            new CodeSnippetExpression("reader.Read()"),
                            new CodeStatement[] 
											 { 
												 new CodeAssignStatement(new CodeVariableReferenceExpression(dtbl.ExtendedProperties["ClassName"].ToString().ToLower()),
												 new CodeSnippetExpression("Populate" + dtbl.ExtendedProperties["ClassName"].ToString() + "FromIDataReader(reader)")
												 )
											 },
                            new CodeStatement[] { }
                            ));
                        // The connection is closed in finally whether the reader succeeded or not.
                        tryGet.FinallyStatements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Close"));
                        cmmGet.Statements.Add(tryGet);
                        cmmGet.Statements.Add(new CodeMethodReturnStatement(new CodeVariableReferenceExpression(dtbl.ExtendedProperties["ClassName"].ToString().ToLower())));

                        oClass.Members.Add(cmmGet);
                    }

                    // GetRecordsList
                    if (setting.BAction[5])
                    {
                        // The procedure name is "SP_Get", the ClassName and an "s", e.g.
                        // SP_GetUsers, shared with the AsTable method below.
                        CodeMemberMethod cmmGetRecordsList = new CodeMemberMethod();
                        cmmGetRecordsList.Comments.Add(new CodeCommentStatement("<summary>获取所有" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体(ArrayList)</summary>", true));
                        cmmGetRecordsList.Name = "Get" + dtbl.ExtendedProperties["ClassName"].ToString() + "AsArray";
                        cmmGetRecordsList.ReturnType = new CodeTypeReference("ArrayList");
                        cmmGetRecordsList.Attributes = MemberAttributes.Public | MemberAttributes.Override;

                        cmmGetRecordsList.Statements.Add(new CodeVariableDeclarationStatement("SqlConnection", "myConnection", new CodeVariableReferenceExpression("GetSqlConnection()")));
                        cmmGetRecordsList.Statements.Add(new CodeVariableDeclarationStatement("SqlCommand", "myCommand",
                            new CodeObjectCreateExpression("SqlCommand", new CodeSnippetExpression("\"SP_Get" + dtbl.ExtendedProperties["ClassName"].ToString() + "s\""), new CodeVariableReferenceExpression("myConnection"))
                            ));
                        cmmGetRecordsList.Statements.Add(new CodeAssignStatement(
                            new CodePropertyReferenceExpression(
                            new CodeVariableReferenceExpression("myCommand"), "CommandType"),
                            new CodeSnippetExpression("CommandType.StoredProcedure")));
                        // Created before the query, so an empty result set yields an empty
                        // ArrayList rather than null.
                        cmmGetRecordsList.Statements.Add(new CodeVariableDeclarationStatement("ArrayList", "arraylist", new CodeObjectCreateExpression("ArrayList")));
                        cmmGetRecordsList.Statements.Add(new CodeVariableDeclarationStatement("SqlDataReader", "reader"));
                        CodeTryCatchFinallyStatement tryGetRecordsList = new CodeTryCatchFinallyStatement();
                        cmmGetRecordsList.Statements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Open"));
                        tryGetRecordsList.TryStatements.Add(new CodeAssignStatement(new CodeVariableReferenceExpression("reader"), new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myCommand"),"ExecuteReader")));

                        // CodeIterationStatement requires init and increment statements, so a
                        // counter i is declared and stepped; reader.Read() is the loop condition,
                        // ending the loop once the rows are exhausted.
                        CodeVariableDeclarationStatement counterDeclaration = new CodeVariableDeclarationStatement(typeof(int), "i", new CodePrimitiveExpression(0));
                        tryGetRecordsList.TryStatements.Add(counterDeclaration);
                        CodeIterationStatement forStatement = new CodeIterationStatement();
                        forStatement.InitStatement = new CodeAssignStatement(new CodeVariableReferenceExpression("i"), new CodePrimitiveExpression(1));
                        forStatement.IncrementStatement = new CodeAssignStatement(
                            new CodeVariableReferenceExpression("i"), new CodeBinaryOperatorExpression(new CodeVariableReferenceExpression("i"), CodeBinaryOperatorType.Add, new CodePrimitiveExpression(1)));
                        forStatement.TestExpression = new CodeSnippetExpression("reader.Read()");
                        // Each row is mapped through the base class's static Populate method and
                        // appended, so the list keeps the procedure's row order.
                        forStatement.Statements.Add(new CodeSnippetExpression("arraylist.Add(Populate" + dtbl.ExtendedProperties["ClassName"].ToString() + "FromIDataReader(reader))"));
                        tryGetRecordsList.TryStatements.Add(forStatement);
                        tryGetRecordsList.FinallyStatements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myConnection"), "Close"));
                        cmmGetRecordsList.Statements.Add(tryGetRecordsList);
                        cmmGetRecordsList.Statements.Add(new CodeMethodReturnStatement(new CodeVariableReferenceExpression("arraylist")));

                        oClass.Members.Add(cmmGetRecordsList);
                    }

                    // GetRecordsTable
                    if (setting.BAction[5])
                    {
                        CodeMemberMethod cmmGetRecordsTable = new CodeMemberMethod();
                        cmmGetRecordsTable.Comments.Add(new CodeCommentStatement("<summary>获取所有" + dtbl.ExtendedProperties["ClassName"].ToString() + "实体(DataTable)</summary>", true));
                        cmmGetRecordsTable.Name = "Get" + dtbl.ExtendedProperties["ClassName"].ToString() + "AsTable";
                        cmmGetRecordsTable.ReturnType = new CodeTypeReference("DataTable");
                        cmmGetRecordsTable.Attributes = MemberAttributes.Public | MemberAttributes.Override;
                        cmmGetRecordsTable.Statements.Add(new CodeVariableDeclarationStatement("SqlConnection", "myConnection", new CodeVariableReferenceExpression("GetSqlConnection()")));
                        // A SqlDataAdapter is built over the same "SP_Get...s" text and
                        // connection; its Fill opens and closes a closed connection itself, which
                        // is why this method has no explicit Open or finally.
                        cmmGetRecordsTable.Statements.Add(new CodeVariableDeclarationStatement("SqlDataAdapter", "myCommand",
                            new CodeObjectCreateExpression("SqlDataAdapter", new CodeSnippetExpression("\"SP_Get" + dtbl.ExtendedProperties["ClassName"].ToString() + "s\""), new CodeVariableReferenceExpression("myConnection"))
                            ));
                        cmmGetRecordsTable.Statements.Add(new CodeVariableDeclarationStatement("DataSet", "ds", new CodeObjectCreateExpression("DataSet")));
                        cmmGetRecordsTable.Statements.Add(new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("myCommand"), "Fill", new CodeSnippetExpression("ds")));
                        // "ds.Tables" is printed as it stands, so the result is ds.Tables[0], the
                        // first result set filled into the DataSet.
                        cmmGetRecordsTable.Statements.Add(new CodeMethodReturnStatement(new CodeIndexerExpression(new CodeVariableReferenceExpression("ds.Tables"), new CodePrimitiveExpression(0))));

                        oClass.Members.Add(cmmGetRecordsTable);
                    }
                }
            }

            // Create code
            CodeGeneratorOptions options = new CodeGeneratorOptions();
            options.BlankLinesBetweenMembers = true;
            options.BracingStyle = "C";

            // As in GenerateCodeFor, the output only goes to textWriter, and the caller closes it.
            icg.GenerateCodeFromCompileUnit(compileUnit, textWriter, options);
        }

        #endregion
    }

}
