/*
 * Removes every DEL (U+007F) and backspace (U+0008) character from a string.
 */
namespace Foundation
{
    public static class StringUtilities
    {
        public static string RemoveDestructiveCharacters(string input)
        {
            return input.Replace('\u007F'.ToString(), "").Replace('\u0008'.ToString(), "");
        }
    }
}
