/*
 * Parses an integer string, returning false instead of throwing.
 */
namespace Support
{
	internal static class ParseHelpers
	{
		public static bool TryParseInt(string text, out int value)
		{
			return int.TryParse(text, out value);
		}
	}
}
