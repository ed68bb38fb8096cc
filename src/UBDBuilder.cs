/*
 * Generates source code with CodeDOM from a DataTable whose extended properties describe a class:
 * "ClassName" and "Comments" on the table, and "Key" on primary-key columns. GenerateCodeFor
 * builds an entity class with a private m_ field and a public property per column.
 * GenerateActionCodeFor builds a static "Action" class whose methods forward to
 * DataProvider.Instance(). CreateEntityClassFile writes either or both classes to disk under the
 * chosen folder and adds them to the project, depending on the BFile flags. getclass and
 * getactionclass return the same code as text instead. Action generation reads its flags and
 * namespaces from the stored setting, so that setting must be set before GenerateActionCodeFor
 * runs.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.CodeDom;
using CodeNamespace = System.CodeDom.CodeNamespace;
using System.CodeDom.Compiler;
using System.IO;
using EnvDTE;
using System.Collections;
using System.Reflection;
using MyAddins.Enums;

namespace MyAddins
{
    /// <summary>
    /// UBDBuilder 的摘要说明。
    /// </summary>
    public class UBDBuilder
    {
        /// <summary>
        /// Project that receives the generated files. Only the three-argument constructor sets it,
        /// so CreateEntityClassFile needs that constructor whenever a BFile flag is true.
        /// </summary>
        private Project project;
        /// <summary>
        /// 配置窗体返回的数据结果
        /// </summary>
        private Setting setting = new Setting();

        /// <summary>
        /// 用户选择的路径
        /// </summary>
        private string filepath = String.Empty;
        /// <summary>
        /// Leaves project null and setting as a new Setting. This suits getclass and
        /// getactionclass, which take their setting as an argument.
        /// </summary>
        public UBDBuilder()
        {

        }
        /// <summary>
        /// The project arrives by ref but is only stored, so the caller's variable is never
        /// reassigned here.
        /// </summary>
        public UBDBuilder(Setting setting, ref Project project,string filepath)
        {
            this.setting = setting;
            this.filepath = filepath;
            this.project = project;
        }


        /// <summary>
        /// 建立实体业务类文件
        /// </summary>
        /// <returns></returns>
        public string CreateEntityClassFile(DataTable table)
        {
            // A missing "ClassName" property makes the indexer return null, and then ToString
            // throws NullReferenceException before any file is written.
            string fileclassName = table.ExtendedProperties["ClassName"].ToString();
            string extName = string.Empty;
            CodeProviderEnum cpe = CodeProviderEnum.CSharp;
            // For any other Language value, extName stays empty and cpe stays CSharp. For example,
            // "Java" writes C# code to a file named "Customer" with no extension.
            if (this.setting.Language == "C#.Net")
            {
                extName = ".cs";
                cpe = CodeProviderEnum.CSharp;
            }
            else if (this.setting.Language == "VB.Net")
            {
                extName = ".vb";
                cpe = CodeProviderEnum.VB;
            }
            // BFile[0] controls the entity file and BFile[1] controls the action file. Each is
            // written and added independently.
            if (this.setting.BFile[0] == true)
            {
                // The folder is concatenated directly, so it must already end with a separator.
                // For example, "out\\" + "Customer" + ".cs" gives "out\\Customer.cs".
                string filepath = this.filepath + fileclassName + extName;
                // FileMode.Create overwrites an existing file of the same name without warning. If
                // generation throws, the writer is still closed, leaving a partial file.
                TextWriter textWriter = new StreamWriter(new FileStream(filepath, FileMode.Create));
                try
                {
                    this.GenerateCodeFor(textWriter, table, setting.EntityNameSpace, setting.UsingNameSpaces, cpe);
                }
                finally
                {
                    textWriter.Close();
                }
                // The file is added only after the writer has closed, so the project picks up
                // complete content.
                this.project.ProjectItems.AddFromFile(filepath);
            }
            //new cs
            if (this.setting.BFile[1] == true)
            {
                // For example, the class "Customer" produces "CustomerAction.cs" in the same
                // folder.
                string filepath = this.filepath + fileclassName + "Action" + extName;//the class name
                TextWriter textWriter = new StreamWriter(new FileStream(filepath, FileMode.Create));
                try
                {
                    this.GenerateActionCodeFor(textWriter, table, setting.EntityActionNameSpace, setting.UsingNameSpaces, cpe);
                }
                finally
                {
                    textWriter.Close();
                }
                this.project.ProjectItems.AddFromFile(filepath);
            }
            // The class name is returned whether zero, one or two files were written.
            return fileclassName;
        }

        /// <summary>
        /// Unlike getactionclass, this method uses the given setting only for this call and does
        /// not store it. The language comes from Setting.LanguageToEnum.
        /// </summary>
        public string getclass(DataTable dataTable,Setting setting)
        
        {
            // Generating into a StringWriter gives the same code CreateEntityClassFile would write
            // to disk, returned as text.
            TextWriter textWriter = new StringWriter();
            this.GenerateCodeFor(textWriter, dataTable, setting.EntityNameSpace, setting.UsingNameSpaces, Setting.LanguageToEnum(setting.Language));

            return textWriter.ToString();
        }
        /// <summary>
        /// Uses EntityActionNameSpace, as the file CreateEntityClassFile writes; the passed setting
        /// becomes the stored one, which the imports, methods and connection string come from.
        /// </summary>
        public string getactionclass(DataTable dataTable, Setting setting)
        {
            TextWriter textWriter = new StringWriter();
            this.setting = setting;

            this.GenerateActionCodeFor(textWriter, dataTable, setting.EntityActionNameSpace, setting.UsingNameSpaces, Setting.LanguageToEnum(setting.Language));

            return textWriter.ToString();
        }

        /// <summary>
        /// 生成实体类代码
        /// </summary>
        /// <param name="textWriter">流</param>
        /// <param name="table">表对象</param>
        private void GenerateCodeFor(TextWriter textWriter, DataTable table, string nameSpace, ArrayList usingNameSpaces, CodeProviderEnum cpe)
        {
            //NEW CSG
            ICodeGenerator cg = null;
            if (cpe == CodeProviderEnum.CSharp)
            {
                cg = new Microsoft.CSharp.CSharpCodeProvider().CreateGenerator();

            }
            else if (cpe == CodeProviderEnum.VB)
            {
                cg = new Microsoft.VisualBasic.VBCodeProvider().CreateGenerator();
            }

            CodeCompileUnit ccu = new CodeCompileUnit();
            CodeNamespace codeNameSpace = new CodeNamespace(nameSpace);
            ccu.Namespaces.Add(codeNameSpace);

            // Each entry in usingNameSpaces must be a string, or the foreach cast throws
            // InvalidCastException. Entries become imports in the given order.
            foreach (string ns in usingNameSpaces)
            {
                // Import using namspace
                codeNameSpace.Imports.Add(new CodeNamespaceImport(ns));
            }
            //添加class
            string className = table.ExtendedProperties["ClassName"].ToString();
            CodeTypeDeclaration ctd = new CodeTypeDeclaration(className);
            ctd.IsClass = true;
            ctd.TypeAttributes = TypeAttributes.Public;
            // The table's "Comments" property becomes the class's XML summary. If that property is
            // missing, ToString throws.
            ctd.Comments.Add(new CodeCommentStatement("<summary>" + table.ExtendedProperties["Comments"].ToString() + "</summary>", true));

            codeNameSpace.Types.Add(ctd);

            //添加类的方法、属性

            CodeMemberField cmf;
            // Emits one private field per column, named "m_" plus the column caption. For example,
            // an Int32 column with caption "Age" gives a field m_Age initialised to -1.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                cmf = new CodeMemberField();
                cmf.Name = "m_" + table.Columns[i].Caption;
                cmf.Attributes = MemberAttributes.Private | MemberAttributes.Final;
                cmf.Type = new CodeTypeReference(table.Columns[i].DataType);
                // The type is matched by its full name. DateTime, String and Int32 get
                // initialisers written as literal text, and every other column type gets none.
                if (table.Columns[i].DataType.ToString() == "System.DateTime")
                {
                    cmf.InitExpression = new CodeVariableReferenceExpression("new DateTime(1900,1,1)");
                }
                if (table.Columns[i].DataType.ToString() == "System.String")
                {
                    cmf.InitExpression = new CodeSnippetExpression("String.Empty");
                }
                if (table.Columns[i].DataType.ToString() == "System.Int32")
                {
                    cmf.InitExpression = new CodeSnippetExpression("-1");
                }
                ctd.Members.Add(cmf);
            }
            #region construction
            // Empty public constructor. A null ReturnType is what CodeConstructor expects.
            CodeConstructor ctor = new CodeConstructor();
            ctor.Name = className;
            ctor.ReturnType = null;
            ctor.Attributes = MemberAttributes.Public;
            ctd.Members.Add(ctor);
            #endregion
            #region properties
            // Properties reuse the same captions as the field loop, so "m_" plus Caption in the
            // getter and setter names the field created above. Both loops must build the names
            // identically.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                CodeMemberProperty cmp = new CodeMemberProperty();
                cmp.Name = table.Columns[i].Caption;
                cmp.Attributes = MemberAttributes.Public | MemberAttributes.Final;
                cmp.Type = new CodeTypeReference(table.Columns[i].DataType);
                cmp.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "m_" + table.Columns[i].Caption)));
                cmp.SetStatements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "m_" + table.Columns[i].Caption), new CodeArgumentReferenceExpression("value")));
                CodeCommentStatement remark = new CodeCommentStatement("<summary>属性" + cmp.Name + " </summary>", true);
                cmp.Comments.Add(remark);
                ctd.Members.Add(cmp);
            }
            #endregion
            // Brace style "C" puts braces on their own lines, and blank lines separate the
            // members.
            CodeGeneratorOptions cgo = new CodeGeneratorOptions();
            cgo.BlankLinesBetweenMembers = true;
            cgo.BracingStyle = "C";
            cg.GenerateCodeFromCompileUnit(ccu, textWriter, cgo);
        }
        /// <summary>
        /// 生成实体类操作代码
        /// </summary>
        /// <param name="textWriter">流</param>
        /// <param name="table">表对象</param>
        private void GenerateActionCodeFor(TextWriter textWriter, DataTable table, string nameSpace, ArrayList usingNameSpaces, CodeProviderEnum cpe)
        {

            ICodeGenerator cg = null;
            if (cpe == CodeProviderEnum.CSharp)
            {
                cg = new Microsoft.CSharp.CSharpCodeProvider().CreateGenerator();

            }
            else if (cpe == CodeProviderEnum.VB)
            {
                cg = new Microsoft.VisualBasic.VBCodeProvider().CreateGenerator();
            }

            CodeCompileUnit ccu = new CodeCompileUnit();
            CodeNamespace codeNameSpace = new CodeNamespace(nameSpace);
            ccu.Namespaces.Add(codeNameSpace);

            foreach (string ns in usingNameSpaces)
            {
                // Import using namspace
                codeNameSpace.Imports.Add(new CodeNamespaceImport(ns));
            }
            // import namespace
            if (this.setting.EntityNameSpace != this.setting.EntityActionNameSpace)
            {
                codeNameSpace.Imports.Add(new CodeNamespaceImport(this.setting.EntityNameSpace));
            }
            if (this.setting.DBProviderNameSpace != this.setting.EntityNameSpace)
            {
                codeNameSpace.Imports.Add(new CodeNamespaceImport(this.setting.DBProviderNameSpace));
            }
            //添加class
            string className = table.ExtendedProperties["ClassName"].ToString();
            // The action class is named after the entity. For example, "Customer" becomes
            // "CustomerAction", matching the file name in CreateEntityClassFile.
            string actionclassName = className + "Action";
            CodeTypeDeclaration ctd = new CodeTypeDeclaration(actionclassName);
            ctd.IsClass = true;
            ctd.TypeAttributes = TypeAttributes.Public;
            ctd.Comments.Add(new CodeCommentStatement( actionclassName + "操作类", true));

            codeNameSpace.Types.Add(ctd);

            CodeMemberField cmf;

            // The field value is DBSrc with every CR-LF pair removed. For example,
            // "Server=x;\r\nDatabase=y" becomes "Server=x;Database=y".
            cmf = new CodeMemberField();
            cmf.Name = "ConnectionString";
            cmf.InitExpression = new CodePrimitiveExpression(this.setting.DBSrc.Replace("\r\n", ""));


            #region construction
            // A private constructor, because every generated action method is static.
            CodeConstructor ctor = new CodeConstructor();
            ctor.Name = actionclassName;
            ctor.ReturnType = null;
            ctor.Attributes = MemberAttributes.Private;
            ctd.Members.Add(ctor);
            #endregion

            #region methods
            // BAction indexes map to methods as follows: 0 Save, 1 Update, 2 Delete by object, 3
            // Delete by key, 4 Get by key, and 5 both list methods.
            if (this.setting.BAction[0] == true)
            {
                CodeMemberMethod cmmSave = new CodeMemberMethod();
                cmmSave.Comments.Add(new CodeCommentStatement("<summary>保存实体方法</summary>", true));

                cmmSave.Name = "Save" + className;
                cmmSave.ReturnType = null;
                cmmSave.Attributes = MemberAttributes.Public | MemberAttributes.Static;
                cmmSave.Parameters.AddRange(new CodeParameterDeclarationExpression[]{
														new CodeParameterDeclarationExpression(className,"obj")
													 });

                // "DataProvider.Instance()" is a variable name, so it is written verbatim as the
                // call target. For example, this produces
                // DataProvider.Instance().SaveCustomer(obj). The generated code therefore needs a
                // DataProvider type with a static Instance method in an imported namespace.
                CodeMethodInvokeExpression cmi = new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("DataProvider.Instance()"), "Save" + className, new CodeExpression[] { new CodeVariableReferenceExpression( "obj") });
                cmmSave.Statements.Add(cmi);
                ctd.Members.Add(cmmSave);
            }
            if (this.setting.BAction[1] == true)
            {
                CodeMemberMethod cmmUpdate = new CodeMemberMethod();
                cmmUpdate.Comments.Add(new CodeCommentStatement("<summary>编辑实体方法</summary>", true));

                cmmUpdate.Name = "Update" + className;
                cmmUpdate.ReturnType = null;
                cmmUpdate.Attributes = MemberAttributes.Public | MemberAttributes.Static;
                cmmUpdate.Parameters.AddRange(new CodeParameterDeclarationExpression[]{
														new CodeParameterDeclarationExpression(className,"obj")
													 });
                CodeMethodInvokeExpression cmi = new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("DataProvider.Instance()"), "Update" + className, new CodeExpression[] { new CodeVariableReferenceExpression("obj") });
                cmmUpdate.Statements.Add(cmi);
                ctd.Members.Add(cmmUpdate);
            }
            if (this.setting.BAction[2] == true)
            {
                CodeMemberMethod cmmDelete = new CodeMemberMethod();
                cmmDelete.Comments.Add(new CodeCommentStatement("<summary>删除实体方法</summary>", true));

                cmmDelete.Name = "Delete" + className;
                cmmDelete.ReturnType = null;
                cmmDelete.Attributes = MemberAttributes.Public | MemberAttributes.Static;
                cmmDelete.Parameters.AddRange(new CodeParameterDeclarationExpression[]{
														new CodeParameterDeclarationExpression(className,"obj")
													 });
                CodeMethodInvokeExpression cmi = new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("DataProvider.Instance()"), "Delete" + className, new CodeExpression[] { new CodeVariableReferenceExpression("obj") });
                cmmDelete.Statements.Add(cmi);
                ctd.Members.Add(cmmDelete);
            }
            if (this.setting.BAction[3] == true)
            {
                // This has the same name as the Delete-by-object method. When both flags are set,
                // the two overloads differ only in their parameter lists.
                CodeMemberMethod cmmDeleteByKey = new CodeMemberMethod();
                cmmDeleteByKey.Comments.Add(new CodeCommentStatement("<summary>通过主键删除一个实体</summary>", true));

                cmmDeleteByKey.Name = "Delete" + className;
                cmmDeleteByKey.ReturnType = null;
                cmmDeleteByKey.Attributes = MemberAttributes.Public | MemberAttributes.Static;
                // Key columns are those with a non-null "Key" extended property. Each one adds a
                // parameter and an argument of the one provider call, so a composite key is passed
                // whole.
                CodeMethodInvokeExpression cmi = new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("DataProvider.Instance()"), "Delete" + className);
                foreach (DataColumn dc in table.Columns)
                {
                    if (dc.ExtendedProperties["Key"] != null)
                    {
                        cmmDeleteByKey.Parameters.AddRange(new CodeParameterDeclarationExpression[]{
														new CodeParameterDeclarationExpression(dc.DataType,dc.Caption)
													 });
                        cmi.Parameters.Add(new CodeVariableReferenceExpression(dc.Caption));
                    }
                }
                cmmDeleteByKey.Statements.Add(cmi);
                ctd.Members.Add(cmmDeleteByKey);
            }
            if (this.setting.BAction[4] == true)
            {
                CodeMemberMethod cmmGet = new CodeMemberMethod();
                cmmGet.Comments.Add(new CodeCommentStatement("<summary>通过主键获取一个实体</summary>", true));
                // Returns the entity type, named without a namespace. The generated code therefore
                // relies on the entity namespace import added above when the namespaces differ.
                cmmGet.Name = "Get" + className;
                cmmGet.ReturnType = new CodeTypeReference(className);
                cmmGet.Attributes = MemberAttributes.Public | MemberAttributes.Static;
                // One return statement passes every key column to the provider, so a composite key
                // is passed whole and a table with no key column still returns.
                CodeMethodInvokeExpression cmi = new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("DataProvider.Instance()"), "Get" + className);
                foreach (DataColumn dc in table.Columns)
                {
                    if (dc.ExtendedProperties["Key"] != null)
                    {
                        cmmGet.Parameters.AddRange(new CodeParameterDeclarationExpression[]{
														new CodeParameterDeclarationExpression(dc.DataType,dc.Caption)
													 });
                        cmi.Parameters.Add(new CodeVariableReferenceExpression(dc.Caption));
                    }
                }
                cmmGet.Statements.Add(new CodeMethodReturnStatement(cmi));
                ctd.Members.Add(cmmGet);
            }
            if (this.setting.BAction[5] == true)
            {
                // The ArrayList and DataTable return types are written unqualified. The generated
                // code compiles only if UsingNameSpaces brings in their namespaces.
                CodeMemberMethod cmmGetRecordsList = new CodeMemberMethod();
                cmmGetRecordsList.Comments.Add(new CodeCommentStatement("<summary>获取所有实体(ArrayList)</summary>", true));
                cmmGetRecordsList.Name = "Get" + className + "AsArray";
                cmmGetRecordsList.ReturnType = new CodeTypeReference("ArrayList");
                cmmGetRecordsList.Attributes = MemberAttributes.Public | MemberAttributes.Static;
                CodeMethodInvokeExpression cmi = new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("DataProvider.Instance()"), "Get" + className + "AsArray", new CodeExpression[] { });
                cmmGetRecordsList.Statements.Add(new CodeMethodReturnStatement(cmi));
                ctd.Members.Add(cmmGetRecordsList);
            }
            // The same flag, index 5, also adds the DataTable variant, so the two list methods are
            // always generated together.
            if (this.setting.BAction[5] == true)
            {
                CodeMemberMethod cmmGetRecordsTable = new CodeMemberMethod();
                cmmGetRecordsTable.Comments.Add(new CodeCommentStatement("<summary>获取所有实体(DataTable)</summary>", true));
                cmmGetRecordsTable.Name = "Get" + className + "AsTable";
                cmmGetRecordsTable.ReturnType = new CodeTypeReference("DataTable");
                cmmGetRecordsTable.Attributes = MemberAttributes.Public | MemberAttributes.Static;
                CodeMethodInvokeExpression cmi = new CodeMethodInvokeExpression(new CodeVariableReferenceExpression("DataProvider.Instance()"), "Get" + className + "AsTable", new CodeExpression[] { });
                cmmGetRecordsTable.Statements.Add(new CodeMethodReturnStatement(cmi));
                ctd.Members.Add(cmmGetRecordsTable);
            }

            #endregion

            // These are the same output options as the entity class, so both generated files share
            // one layout.
            CodeGeneratorOptions cgo = new CodeGeneratorOptions();
            cgo.BlankLinesBetweenMembers = true;
            cgo.BracingStyle = "C";
            cg.GenerateCodeFromCompileUnit(ccu, textWriter, cgo);
        }
    }
}
