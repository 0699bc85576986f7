// Stand-in for the foundation library, written from its callers: calling methods by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openfoundation.reflect
{
	[Serializable]
	public class XPNoSuchMethodException : XPException
	{
		public XPNoSuchMethodException(string message) : base(message) { }
		public XPNoSuchMethodException(string message, Exception e) : base(message, e) { }
	}

	/// <summary>Thrown when a method called by reflection throws; GetCauseException gives what it threw.</summary>
	[Serializable]
	public class XPInvocationTargetException : XPException
	{
		public XPInvocationTargetException(Exception cause) : base(cause) { }
		public XPInvocationTargetException(string message, Exception cause) : base(message, cause) { }

		public virtual Exception GetCauseException()
		{
			return GetInnerException();
		}
	}

	public sealed class XPReflect
	{
		private const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

		public static object InvokeMethod(object target, string methodName)
		{
			return InvokeMethod(target, methodName, new object[0]);
		}

		/// <summary>Calls the method of that name whose parameters take the run-time types of the
		/// arguments (a null fits any reference type); among several, the most specific one.</summary>
		public static object InvokeMethod(object target, string methodName, object[] args)
		{
			if (args == null) args = new object[0];
			Type type = target as Type ?? target.GetType();
			MethodInfo best = null;
			List<MethodInfo> ambiguous = new List<MethodInfo>();
			foreach (MethodInfo m in type.GetMethods(Flags))
			{
				if (m.Name != methodName || m.IsGenericMethodDefinition) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length || !Fits(ps, args)) continue;
				if (best == null || MoreSpecific(m, best)) best = m;
			}
			if (best == null)
				throw new XPNoSuchMethodException("No method " + type.FullName + "." + methodName + "(" + Describe(args) + ")");
			try
			{
				return best.Invoke(best.IsStatic ? null : target, args);
			}
			catch (TargetInvocationException e)
			{
				throw new XPInvocationTargetException("Method " + type.FullName + "." + methodName + " threw " + (e.InnerException == null ? "" : e.InnerException.GetType().FullName), e.InnerException ?? e);
			}
		}

		private static bool Fits(ParameterInfo[] ps, object[] args)
		{
			for (int i = 0; i < ps.Length; i++)
			{
				Type pt = ps[i].ParameterType;
				if (pt.IsByRef) return false;
				if (args[i] == null)
				{
					if (pt.IsValueType && Nullable.GetUnderlyingType(pt) == null) return false;
				}
				else if (!pt.IsInstanceOfType(args[i])) return false;
			}
			return true;
		}

		private static bool MoreSpecific(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			bool better = false;
			for (int i = 0; i < pa.Length; i++)
			{
				Type ta = pa[i].ParameterType, tb = pb[i].ParameterType;
				if (ta == tb) continue;
				if (tb.IsAssignableFrom(ta)) better = true;
				else if (ta.IsAssignableFrom(tb)) return false;
			}
			// an override and its base: prefer the most derived declaring type
			if (!better && a.DeclaringType != b.DeclaringType && b.DeclaringType.IsAssignableFrom(a.DeclaringType)) better = true;
			return better;
		}

		private static string Describe(object[] args)
		{
			string[] s = new string[args.Length];
			for (int i = 0; i < args.Length; i++) s[i] = args[i] == null ? "null" : args[i].GetType().FullName;
			return string.Join(", ", s);
		}
	}
}
