namespace TELTANEX.VALRIBEX.Controls
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Assembly names as the panel files keep them: without a public key token, so that a panel
    /// saved by one signed build of the program loads in another.
    /// </summary>
    public static class PublicKeyModifier
    {
        /// <summary>
        /// "Name, Version=1.0, Culture=neutral, PublicKeyToken=ab12…" becomes
        /// "Name, Version=1.0, Culture=neutral, PublicKeyToken=null"; a name without a token stays.
        /// </summary>
        public static string NullifyPublicToken(string assemblyName)
        {
            return assemblyName == null ? null : Regex.Replace(assemblyName, @"PublicKeyToken=\w+", "PublicKeyToken=null");
        }
    }
}
