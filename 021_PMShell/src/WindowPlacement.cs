/*
 * Converts a window's Win32 WINDOWPLACEMENT to an XML string and back, using XmlSerializer.
 * GetPlacement asks the window for its placement and returns the serialized text. SetPlacement
 * parses such text, adjusts a few fields and applies the result to the window. A window that was
 * saved minimised is restored in its normal state.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Xml;
using Foundation;
using System.Xml.Serialization;

namespace PMShell
{
    /// <summary>
    /// Saves and restores window positions through the Win32 placement API, since WPF's own support for this is poor.
    /// </summary>
    public static class WindowPlacement
    {

        /// <summary>
        /// A new UTF8Encoding writes no byte-order mark. It is used both to turn incoming strings
        /// into bytes and to turn written bytes back into a string.
        /// </summary>
        private static Encoding encoding = new UTF8Encoding();
        /// <summary>
        /// Building an XmlSerializer is costly, so one instance is kept and shared by both
        /// directions.
        /// </summary>
        private static XmlSerializer serializer =  new XmlSerializer(typeof(WINDOWPLACEMENT));

        /// <summary>
        /// These are Win32 show-command values, used only to swap a minimised command for a normal
        /// one.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        public static void SetPlacement(IntPtr windowHandle, string placementXml)
        {
            // Null or empty text leaves the window where it is.
            if (string.IsNullOrEmpty(placementXml))
            {
                return;
            }

            WINDOWPLACEMENT placement;
            byte[] xmlBytes = encoding.GetBytes(placementXml);

            try
            {
                using (MemoryStream memoryStream = new MemoryStream(xmlBytes))
                using (XmlReader xmlReader = XmlReader.Create(memoryStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    placement = (WINDOWPLACEMENT)serializer.Deserialize(xmlReader);
                }


                // The Win32 call expects the length field to hold the struct's size, so it is set
                // here whatever the stored text contained. Flags are cleared.
                placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                placement.flags = 0;
                // A stored 2 (minimised) becomes 1 (normal), so the window does not reopen
                // minimised. Other show commands pass through unchanged.
                placement.showCmd = (placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd);
                SetWindowPlacement(windowHandle, ref placement);

            }
            catch (InvalidOperationException e)
            {
                // Deserialize reports malformed XML as InvalidOperationException. It is passed to
                // ExceptionTracker, and the window keeps its current placement.
                ExceptionTracker.Send(e);
            }
        }

        public static string GetPlacement(IntPtr windowHandle)
        {
            WINDOWPLACEMENT placement = new WINDOWPLACEMENT();

            GetWindowPlacement(windowHandle, out placement);


            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8))
                {

                    serializer.Serialize(xmlTextWriter, placement);
                    // The bytes are read while the writer is still open, then decoded into the
                    // string that SetPlacement later accepts.
                    byte[] xmlBytes = memoryStream.ToArray();
                    return encoding.GetString(xmlBytes);
                }
            }
        }

    }
}
