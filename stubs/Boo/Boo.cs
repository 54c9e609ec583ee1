// Stand-in for the Boo runtime type that the converted scripts use: Boo.Lang.Hash.
using System.Collections;

namespace Boo.Lang
{
	public class Hash : Hashtable
	{
	}
}
