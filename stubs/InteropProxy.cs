// Part of the stand-in Visual Studio: lets a plain class answer for an EnvDTE or VSLangProj
// interface, so no interface is written out in full. A call on the interface goes to the plain
// class's public method of the same name and argument count (a property getter arrives as get_X,
// which is the name of the plain class's getter too); a member the plain class lacks fails.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VSHost
{
	public class InteropProxy : RealProxy
	{
		private readonly object target;

		private InteropProxy(Type type, object target) : base(type)
		{
			this.target = target;
		}

		public static T For<T>(object target)
		{
			return (T)new InteropProxy(typeof(T), target).GetTransparentProxy();
		}

		public override IMessage Invoke(IMessage message)
		{
			IMethodCallMessage call = (IMethodCallMessage)message;
			object[] args = call.Args;
			MethodInfo method = target.GetType().GetMethods().FirstOrDefault(m => m.Name == call.MethodName && m.GetParameters().Length == args.Length);
			if (method == null)
				return new ReturnMessage(new NotImplementedException("The stand-in Visual Studio has no " + call.MethodBase.DeclaringType.Name + "." + call.MethodName), call);
			try
			{
				object result = method.Invoke(target, args);
				return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
			}
			catch (TargetInvocationException ex)
			{
				return new ReturnMessage(ex.InnerException, call);
			}
		}
	}
}
