// Stand-in for the maker's unlock-code algorithm, which is not part of this source and is not
// rebuilt here. It makes no code for any owner name, so no registration key validates through it
// and the registration check in Configuration stays in force.
namespace ObleVia
{
	public class Rpn
	{
		/// <summary>
		/// Returns no code (null) for every call.
		/// </summary>
		public static string GetUnlockCode( char[] expression, string name, int permutation )
		{
			return null;
		}
	}
}
