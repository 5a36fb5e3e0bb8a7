using System.IO;
using System.Windows.Forms;

namespace Foundation
{
    /// <summary>
    /// The program's names, file extensions and folders. The composition root sets the name,
    /// the venue file extension and the assembly name at start-up.
    /// </summary>
    public static class TeltaNexStrings
    {
        public static string APP_NAME = "PMShell";
        public static string APP_EXTENSION = string.Empty;
        /// <summary>
        /// The assembly that holds the program's resources (pack URIs name it).
        /// </summary>
        public static string AppAssemblyName = typeof(TeltaNexStrings).Assembly.GetName().Name;

        public const string PROPERTY_CATEGORY_GENERAL = "General";
        public const string PROPERTY_CATEGORY_PANELS = "Panels";
        public const string NETWORK_SETTINGS_DEVICES = "Network Settings";
        public const string MissingDllWarning = "A library the product needs is missing or could not be loaded: ";
        public const string MEDIA_FILE_EXTENSIONS = "Audio files (*.wav;*.mp3;*.wma)|*.wav;*.mp3;*.wma|All files (*.*)|*.*";
        /// <summary>
        /// The folder names, below the shared application data folder of each installed version.
        /// </summary>
        public const string RACK_TEMPLATE_DIRECTORY = "RackTemplates";
        public const string GENERIC_SPEAKER_DIRECTORY = "devices";

        public static readonly char[] ILLEGAL_FILE_CHARS = Path.GetInvalidFileNameChars();

        /// <summary>
        /// The clipboard format of items copied by this version of the program.
        /// </summary>
        public static string VERSIONED_CLIPBOARD_PREFIX
        {
            get { return APP_NAME + " " + typeof(TeltaNexStrings).Assembly.GetName().Version; }
        }

        /// <summary>
        /// The folder the program is installed in (the program assembly's); the device
        /// descriptions ship below it.
        /// </summary>
        public static string StartupPath
        {
            get { return Path.GetDirectoryName(typeof(TeltaNexStrings).Assembly.Location); }
        }

        public static string DEVICE_INFO_PATH
        {
            get { return Path.Combine(StartupPath, "devices"); }
        }

        /// <summary>
        /// Where the user's generic speakers are kept.
        /// </summary>
        public static string GENERIC_SPEAKER_INFO_PATH
        {
            get { return Path.Combine(Application.CommonAppDataPath, GENERIC_SPEAKER_DIRECTORY); }
        }

        public static string RACK_TEMPLATE_PATH
        {
            get { return Path.Combine(Application.CommonAppDataPath, RACK_TEMPLATE_DIRECTORY); }
        }
    }
}
