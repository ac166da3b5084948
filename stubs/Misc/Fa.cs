// Stand-in for the Persian text fixer plug-in (System.Collections.Fa): plain, the text is returned as given.
namespace System.Collections
{
	public static class Fa
	{
		public static string faConvert(string text)
		{
			return text;
		}
	}
}
