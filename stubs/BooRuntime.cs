// Stand-in for Boo's runtime (Boo.Lang.Runtime.RuntimeServices, not served by NuGet):
// the string concatenation and coercion that the scripts ported from Boo call.
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition (string lhs, string rhs) {
			return lhs + rhs;
		}

		public static string op_Addition (string lhs, object rhs) {
			return lhs + rhs;
		}

		public static object Coerce (object value, Type toType) {
			if (toType.IsInstanceOfType(value))
				return value;
			return Convert.ChangeType(value, toType);
		}
	}
}
