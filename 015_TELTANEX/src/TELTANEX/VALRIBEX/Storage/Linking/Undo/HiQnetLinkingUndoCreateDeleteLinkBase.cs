/*
 * Shared base for undoable link create and delete commands. Instead of holding the link in memory,
 * it saves the link's XML to a file under the common application data folder and reads it back
 * when the link has to be rebuilt. Each constructor call puts a new GUID in the file name, so
 * every command instance owns its own file and commands never overwrite each other's state.
 * CacheLink must run before UncacheLink, which needs the file to exist and the owning virtual
 * device to be registered.
 */
using Foundation;
using Foundation.Interfaces;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public abstract class HiQnetLinkingUndoCreateDeleteLinkBase : ICommand, ILoadContrioServer
    {
        protected readonly IHiQnetLinkServicePackage _hqLinkServicePackage;
        protected readonly IVenueElementKey _hqVirtualDeviceKey;
        private IVenueElementKey _hqlinkKey;
        private const string TEMP_LINKSTATE_FILENAME_BEG = "ADLER_TEMP_LinkStateUndo";
        private readonly string SAVE_PATH = Application.CommonAppDataPath;
        private string _linkStatePath;
        public HiQnetLinkingUndoCreateDeleteLinkBase(IVenueElementKey hqVirtualDeviceKey, IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _hqVirtualDeviceKey = hqVirtualDeviceKey;
            _hqLinkServicePackage = hqLinkServicePackage;
            _linkStatePath = Path.Combine(SAVE_PATH, TEMP_LINKSTATE_FILENAME_BEG + System.Guid.NewGuid().ToString() + ".xml");
        }
        /// <summary>
        /// Key to the created link
        /// </summary>
        public IVenueElementKey HQLinkKey
        {
            get
            { return _hqlinkKey; }
            protected set
            { _hqlinkKey = value; }
        }
        #region ICommand Members
        public abstract bool Execute();
        public abstract bool Unexecute();
        #endregion
        /// <summary>
        /// Creates or truncates the command's file and writes a LinkModel root element holding the
        /// link's own XML; a null link gives an empty LinkModel element, and each call replaces the
        /// previous contents.
        /// </summary>
        protected void CacheLink(IHiQnetLinkObject linkModel)
        {
            using (FileStream fs = new FileStream(_linkStatePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                XmlTextWriter writer = new XmlTextWriter(fs, null);
                writer.Formatting = Formatting.Indented;
                writer.IndentChar = '\t';
                writer.Indentation = 1;
                writer.WriteStartElement("LinkModel");
                if (linkModel != null)
                {
                    linkModel.ToXml(writer);
                }
                writer.WriteEndElement();
                writer.Close();
            }
        }
        /// <summary>
        /// Rebuilds a link from the file: the virtual device's factory makes a placeholder link
        /// (index 0, no key), which is then filled from the XML.
        /// </summary>
        protected IHiQnetLinkObject UncacheLink()
        {
            using (DeserializationGlobalService.SetCoordinator(new DeserializationCoordinator(false)))
            {
                using (FileStream fs = new FileStream(_linkStatePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    fs.Position = 0;
                    XmlTextReader reader = new XmlTextReader(fs);
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                    // No XML declaration is written and whitespace is skipped, so the first Read
                    // lands on the LinkModel root.
                    reader.Read();
                    if (reader.Name.Equals("LinkModel"))
                    {
                        IHiQnetLinkVirtualDevice vd = _hqLinkServicePackage.HQLinkManager.FindLinkVD(_hqVirtualDeviceKey);
                        if (vd != null)
                        {
                            IHiQnetLinkObject linkModel = vd.LinkObjectFactory(0, null);
                            linkModel.FromXml(reader);
                            return linkModel;
                        }
                        else 
                        {
                            // Falling through from here also logs the stream failure below, so a
                            // missing device produces two log entries and a null result.
                            TelnetLog.Fail("Could not find linking virtual device for uncaching link");
                        }
                    }
                }
            }
            TelnetLog.Fail("Could not read file stream");
            return null;
        }
    }
}
