// Stand-in for the Boo runtime helpers that the converted scripts call: Boo.Lang.Hash and
// Boo.Lang.Runtime.RuntimeServices (string addition and loose equality).
using System;
using System.Collections;
using System.Globalization;

namespace Boo.Lang
{
	public class Hash : Hashtable
	{
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		static string Text(object o) => o == null ? string.Empty : Convert.ToString(o, CultureInfo.InvariantCulture);

		public static string op_Addition(string a, string b) => a + b;

		public static string op_Addition(string a, object b) => a + Text(b);

		public static string op_Addition(object a, string b) => Text(a) + b;

		/// <summary>Equal when both are null, numbers of the same value, or Equals says so.</summary>
		public static bool EqualityOperator(object a, object b)
		{
			if (a == null || b == null) return a == null && b == null;
			if (a is IConvertible && b is IConvertible && !(a is string) && !(b is string) && !(a is bool) && !(b is bool))
				return Convert.ToDouble(a, CultureInfo.InvariantCulture) == Convert.ToDouble(b, CultureInfo.InvariantCulture);
			return a.Equals(b);
		}
	}
}
