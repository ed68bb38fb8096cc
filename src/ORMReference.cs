using System;
using System.IO;
using Microsoft.Win32;
using EnvDTE;
using Extensibility;

namespace MyAddins
{
	/// <summary>
	/// ORMReference 的摘要描述。
	/// </summary>
	public class ORMReference
	{
	
		public ORMReference()
		{}

		/// <summary>
		/// 获得ORM类库存储路径
		/// </summary>
		public static string GetCodePath()
		{
			// Expects the library DLL to sit beside the add-in assembly. The path returned by
			// GetAssemblyPath must end with a separator for this concatenation to work.
			return Setting.GetAssemblyPath()+"PersistenceLayer.dll";
		
		}

		/// <summary>
		/// 检测环境是否引用ORM库
		/// </summary>
		public static bool CheckORMReference(Setting setting,EnvDTE._DTE applicationObject)
		{
			Project project=Setting.GetProject(Setting.GetProjects(applicationObject,setting.Language),setting.Project);		

			VSLangProj.VSProject proj = null;

			// safely cast
			if((project.Kind == VSLangProj.PrjKind.prjKindCSharpProject) || (project.Kind == VSLangProj.PrjKind.prjKindVBProject))
			{
				proj = project.Object as VSLangProj.VSProject;
			}

			if(proj != null)
			{
				// see references in the project
				VSLangProj.References references = proj.References;

				foreach (VSLangProj.Reference reference in references)
				{
					// This is an exact, case-sensitive comparison of full paths. A reference to
					// the same DLL at another location counts as missing.
					if (reference.Path ==  GetCodePath())
					{
						return true;
					}
				}
			}		
			return false;
		}

		/// <summary>
		/// 添加引用ORM类库到环境
		/// </summary>
		public static void AddORMReference(Setting setting,EnvDTE._DTE applicationObject)
		{
			// Adds the reference without checking for it first. Callers should call
			// CheckORMReference before this to avoid adding it twice.
			Project project=Setting.GetProject(Setting.GetProjects(applicationObject,setting.Language),setting.Project);		

			VSLangProj.VSProject proj = null;

			// safely cast
			if((project.Kind == VSLangProj.PrjKind.prjKindCSharpProject) || (project.Kind == VSLangProj.PrjKind.prjKindVBProject))
			{
				proj = project.Object as VSLangProj.VSProject;
			}

			// if the cast above succeeded, we know we're looking at a C# or VB project
			if(proj != null)
			{
				VSLangProj.References references = proj.References ;

				if(references != null)
				{
					references.Add(GetCodePath());
				}
			}		
		
		}


	}
}
