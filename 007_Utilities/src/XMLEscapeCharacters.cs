namespace Utilities
{
    /// <summary>
    /// We need to be able to escape these characters in the Venue xml
    /// until parsing fails on them, and unescape them currently to get back
    /// what represents the same string as is currently in other Venue installations.
    /// </summary>
    public static class XMLEscapeCharacters
    {

        public static string Escape(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            
            // The ampersand must be replaced first; otherwise the ampersand inside "&lt;" would be
            // escaped again to "&amp;lt;".
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            str = str.Replace("\"", "&quot;");
            str = str.Replace("'", "&apos;");
            
            return str;
        }

        public static string Unescape(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            str = str.Replace("&lt;", "<");
            str = str.Replace("&gt;", ">");
            str = str.Replace("&quot;", "\"");
            str = str.Replace("&apos;", "'");
            // The ampersand is replaced last, so "&amp;lt;" becomes "&lt;" rather than being
            // turned into "<".
            str = str.Replace("&amp;", "&");

            return str;
        }
    }
}
