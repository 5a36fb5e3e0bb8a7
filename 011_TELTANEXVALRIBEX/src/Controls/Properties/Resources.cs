namespace TELTANEX.VALRIBEX.Controls.Properties
{
    using System.Drawing;

    /// <summary>The widget library's images; blank placeholders, the images themselves are missing.</summary>
    internal static class Resources
    {
        private static Bitmap _silverBg;

        /// <summary>The brushed-silver background of the library's dialogs (blank placeholder).</summary>
        internal static Bitmap silver_bg
        {
            get { return _silverBg ?? (_silverBg = new Bitmap(16, 16)); }
        }
    }
}
