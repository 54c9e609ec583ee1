// Stand-in for UnityScript.Lang.UnityBuiltins: parseInt and parseFloat as the converted scripts
// call them (culture-invariant).
using System.Globalization;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static int parseInt(string value) => int.Parse(value, CultureInfo.InvariantCulture);

		public static float parseFloat(string value) => float.Parse(value, CultureInfo.InvariantCulture);
	}
}
