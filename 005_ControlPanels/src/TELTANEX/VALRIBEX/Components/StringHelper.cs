namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// Text of the designer's clipboard data, which holds the serialized controls' XML among
    /// binary bytes.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Each byte as the character of that code, so every byte keeps its place; null gives "".
        /// </summary>
        public static string ByteArrayToString(byte[] bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            char[] chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                chars[i] = (char)bytes[i];
            }
            return new string(chars);
        }
    }
}
