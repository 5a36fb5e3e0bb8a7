using Foundation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Utilities;
using Foundation.Interfaces;
using EventLog;
using TELTANEX.VALRIBEX.Storage;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// This class manages the user created generic speakers. It contains
    /// a list of IDeviceInfo files, which contain the Generic Speaker object.
    /// </summary>
    public class GenericSpeakerManager : IGenericSpeakerManager, ILinqXml
    {
        private IProductHost _productHost;

        public GenericSpeakerManager(IProductHost host)
        {
            GuardClause.Confirm("DeviceInfoManager", host);

            _productHost = host;
            UserCreatedDevices = new ObservableCollection<IDeviceInfo>();
        }

        /// <summary>
        /// Gets the Generic Devices that have been loaded.
        /// There should only be one venue level collection
        /// that is persisted to the venue for loss of network
        /// reconnection.
        /// </summary>
        public ObservableCollection<IDeviceInfo> UserCreatedDevices { get; private set; }

        /// <summary>
        /// Adds an IDeviceInfo to the manager.
        /// </summary>
        /// <param name="deviceInfo"></param>
        public void Add(IDeviceInfo deviceInfo)
        {
            UserCreatedDevices.Add(deviceInfo);
        }

        /// <summary>
        /// Deletes an IDeviceInfo from the manager.
        /// </summary>
        /// <param name="deviceInfo"></param>
        public void Delete(IDeviceInfo deviceInfo)
        {
            // Library entries are matched by Model only; the file name below is always built with
            // the generic brand name, whatever Brand the entry carries.
            IDeviceInfo info = UserCreatedDevices.FirstOrDefault(xx => deviceInfo.Model == xx.Model);
            if (info != null)
            {
                UserCreatedDevices.Remove(info);
            }

            string deviceInfoFileName = string.Format("{0}.{1}.deviceinfo", GenericSpeakerHelpers.GenericBrandName, deviceInfo.Model);
            string directory = deviceInfo.Brand == GenericSpeakerHelpers.GenericBrandName ? TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH : TeltaNexStrings.DEVICE_INFO_PATH;

            string fileName = Path.Combine(directory, deviceInfoFileName);

            try
            {
                // The combined path is checked to stay under the target directory, so a Model
                // containing separators or ".." cannot delete a file elsewhere.
                if (IsInsideDirectory(directory, fileName) && File.Exists(fileName))
                {
                    File.Delete(fileName);
                    // The venue is marked dirty only when a file was actually deleted.
                    TeltaNexStorage.IsDirty = true;
                }
            }
            catch (Exception exc)
            {
                new Dialog<Answer>(DialogType.Error, "Error", exc.Message, Answer.Cancel);
                TeltaNexLog.Log(exc);
            }


            // The product registered under the speaker's name is removed even when no library
            // entry or file was found.
            if (NodeCollectionManager.Instance.Products.Contains(deviceInfo.GenericSpeaker.Name))
            {
                NodeCollectionManager.Instance.Products.Remove(deviceInfo.GenericSpeaker.Name);
            }
        }

        /// <summary>
        /// Determines if the two IDeviceInfo Generic speakers are in conflict with one another.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool IsGenericSpeakerConflict(IDeviceInfo info)
        {
            return UserCreatedDevices.Any(deviceInfo => deviceInfo.IsGenericSpeakerConflict(info));
        }

        /// <summary>
        /// Determines if the device name is already in use.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool DeviceNameInUse(string model)
        {
            return UserCreatedDevices.Any(deviceInfo => deviceInfo.Model.Equals(model));
        }

        public void ClearLibrary()
        {
            //This gets rid of generic devices not being used without calling the IPresetParser.Remove method
            NodeCollectionManager ncm = NodeCollectionManager.Instance;

            //find out what generic speakers are used in venue (but older than library version; so not found in ncm.Products)
            List<IDeviceInfo> venueDevices = new List<IDeviceInfo>();
            foreach (DistributedFill distributedFill in ncm.GetNodeCollectionList().Where(nc => nc is DistributedFill))
            {
                if (SpeakerArrayHelpers.IsGenericSpeaker(distributedFill.ProductName))
                {
                    IProductInfo pi = ncm.Products[distributedFill.ProductName];
                    IDeviceInfo deviceInfo = pi.DeviceInfo;
                    if (!venueDevices.Contains(deviceInfo)) venueDevices.Add(deviceInfo);
                }
            }
            
            //Make sure we will keep device info matching used nodes
            List<IDeviceInfo> tempUserCreatedDevices = UserCreatedDevices.Where(tt => venueDevices.Any(vv => GenericSpeakerEqual(vv.GenericSpeaker, tt.GenericSpeaker))).ToList();

            //Delete lost product?
            List<string> productsToRemove = new List<string>();
            // Removals are collected first and applied afterwards, because removing from
            // ncm.Products while enumerating its keys would invalidate the enumeration.
            foreach (string productName in ncm.Products.Keys)
            {
                IProductInfo pi = ncm.Products[productName];
                if (pi.DeviceInfo.GenericSpeaker != null)
                {
                    if (!tempUserCreatedDevices.Any(di => GenericSpeakerEqual(di.GenericSpeaker, pi.DeviceInfo.GenericSpeaker))) productsToRemove.Add(productName);
                }
            }
            productsToRemove.ForEach(pn => ncm.Products.Remove(pn));

            // The collection is cleared and refilled rather than replaced, so bindings on
            // UserCreatedDevices keep observing the same instance.
            UserCreatedDevices.Clear();
            tempUserCreatedDevices.ForEach(tt => UserCreatedDevices.Add(tt)); //gets rid of ones not being used

            //now delete files from library folder that aren't referenced anymore
            if (Directory.Exists(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH))
            {
                string[] files = Directory.GetFiles(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH, "*.deviceinfo");
                foreach (string file in files)
                {
                    string fn = Path.GetFileName(file);
                    // File names here are built from Brand and GenericSpeaker.Name, compared
                    // without regard to case.
                    if (!tempUserCreatedDevices.Exists(tt => string.Equals(tt.Brand + "." + tt.GenericSpeaker.Name + ".deviceinfo", fn, StringComparison.OrdinalIgnoreCase)))
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        private static bool IsInsideDirectory(string directory, string path)
        {
            // A trailing separator is forced onto the base so that "C:\Lib" does not accept
            // "C:\Library\x"; an empty directory means the current directory.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Two speakers are equal when they share a name and the same band names and types in the
        /// same order; any null makes them unequal.
        /// </summary>
        private bool GenericSpeakerEqual(IGenericSpeaker one, IGenericSpeaker two)
        {
            if ((one == null) || (two == null)) return false;
            if (one.Name != two.Name) return false;
            if (one.Bands.Count != two.Bands.Count) return false;
            for (int i = 0; i < one.Bands.Count; i++)
            {
                if (one.Bands[i].Name != two.Bands[i].Name) return false;
                if (one.Bands[i].Type != two.Bands[i].Type) return false;
            }
            return true;
        }



        #region Import/Export Library Files

        /// <summary>
        /// Users will use this to import generic speaker files.
        /// </summary>
        public void Import()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Select Generic Speaker Files";
            ofd.Filter = "Generic Speaker Files|*.deviceinfo;";
            ofd.Multiselect = true;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                ImportDeviceInfoFiles(ofd.FileNames);
                TeltaNexStorage.IsDirty = true;
            }
        }

        /// <summary>
        /// This imports the generic speaker files that are stored in
        /// the file folder associated with the application.
        /// </summary>
        public void ImportLibrary()
        {
            if (Directory.Exists(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH))
            {
                string[] files = Directory.GetFiles(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH, "*.deviceinfo");
                ImportDeviceInfoFiles(files);
            }
        }

        /// <summary>
        /// Imports device info files from a directory.
        /// </summary>
        /// <param name="files"></param>
        private void ImportDeviceInfoFiles(string[] files)
        {
            if (files == null || files.Length == 0) return;

            // The serialization culture is pushed only when it differs from the current one, and
            // the finally block pops it only in that case, so the push and pop stay balanced even
            // when an exception escapes.
            bool pop = false; //keep track of this in case an exception makes us leave early

            try
            {
                if (System.Windows.Forms.Application.CurrentCulture != TeltaNexCulture.SerializationCulture)
                {
                    pop = true;
                    TeltaNexCulture.PushSerializationVenueCulture(); //grab the culture for this thread; if deserializing to venue, then we'll need to go back to it at the end
                }


                foreach (string file in files)
                {
                    DeviceInfo info = new DeviceInfo();

                    // A file that fails to parse is logged, with its raw text when readable, and
                    // skipped; the remaining files are still imported.
                    try
                    {
                        XElement root = XElement.Load(file);
                        info.FromXml(root);
                    }
                    catch (Exception xxx)
                    {
                        TeltaNexLog.Log(ushort.MinValue, logType.error, logCategory.filesystem, logPriority.medium, DateTime.Now, "Bad DeviceInfo Format", file + Environment.NewLine + xxx.ToString());

                        // If we couldn't parse it, try to display it out the log file..
                        // The user can potentially extract from the logs and manually import
                        try
                        {
                            TeltaNexLog.Log(ushort.MinValue, logType.error, logCategory.filesystem, logPriority.medium, DateTime.Now, "Bad DeviceInfo Contents", File.ReadAllText(file));
                        }
                        catch(Exception xe)
                        {
                            TeltaNexLog.Log(ushort.MinValue, logType.error, logCategory.filesystem, logPriority.medium, DateTime.Now, "Can't Read DeviceInfo", file + Environment.NewLine + xe.ToString());
                        }
                        continue;
                    }
                    // Files without a generic speaker are ignored silently.
                    if (info.GenericSpeaker != null)
                    {
                        //Does the library already have a speaker with the same name?
                        if (DeviceNameInUse(info.Model))
                        {
                            //If the speaker in the library is in conflict with the import file,
                            //just confirm that the user wants to replace it with the one from the import.
                            if (IsGenericSpeakerConflict(info))
                            {
                                // Answering "Yes" keeps the existing entry; only "No" replaces it.
                                string message = String.Format("A device info file named '{0}' already exists.\nWould you like to keep the existing file or replace it?\n\nSelect 'Yes' to keep the existing file. Select 'No' to replace it.", info.Model);
                                WPFMessageBoxResult result = WPFMessageBox.Show(TeltaNexStrings.APP_NAME, message, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                                if (result == WPFMessageBoxResult.No)
                                {
                                    //Replace existing library entry and file with the imported one
                                    Replace(file, info, true);
                                }
                            }
                            else //They are not conflicting, skip the import.
                            {
                                string message = string.Format("Identical device named {0} is already part of library.\nNo action will be taken.", info.Model);
                                WPFMessageBox.Show(TeltaNexStrings.APP_NAME, message, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Information);
                            }
                        }
                        else
                        {
                            // A new entry is added to the library, loaded as a product, and then
                            // copied into the application library folder.
                            Add(info);
                            PassiveDeviceLoader.LoadGenericSpeaker(_productHost, info.GenericSpeaker, info);
                            CopyFileToApplicationDirectory(file, info);
                        }
                    }
                }
            }
            finally
            {
                if (pop) TeltaNexCulture.PopVenueCulture(); //go back to the venue culture we grabbed at the start
            }
        }

        /// <summary>
        /// Replaces an IDeviceInfo for a Generic Speaker in the library.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="info"></param>
        private void Replace(String file, DeviceInfo info, bool isImport)
        {
            // First throws when no entry has this Model, so callers reach this only after
            // DeviceNameInUse returned true.
            IDeviceInfo oldInfo = UserCreatedDevices.First(c => c.Model == info.Model);

            if (oldInfo != null)
            {
                int index = UserCreatedDevices.IndexOf(oldInfo);

                if (index > -1)
                {
                    UserCreatedDevices[index] = info;
                    PassiveDeviceLoader.LoadGenericSpeaker(_productHost, info.GenericSpeaker, info);
                    ReplaceFileInApplicationDirectory(file, info, isImport);
                }
            }
        }

        /// <summary>
        /// Copies an original .deviceinfo file that was handled by this
        /// import to the application directory.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="info"></param>
        private static void CopyFileToApplicationDirectory(String file, DeviceInfo info)
        {
            if (Directory.Exists(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH))
            {
                // The library file name is Brand.Name.deviceinfo, which can differ from the
                // Brand-generic.Model name used by Delete and export.
                String path = Path.Combine(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH, info.Brand + "." + info.GenericSpeaker.Name + ".deviceinfo");

                if (!IsInsideDirectory(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH, path))
                {
                    return;
                }

                // A file already at the target path is never overwritten; replacing goes through
                // ReplaceFileInApplicationDirectory.
                if (!File.Exists(path)) //an existing file is kept
                {
                    File.Copy(file, path);
                }
            }
        }

        /// <summary>
        /// Replaces a .deviceinfo file in the application directory
        /// when an import file has conflicts.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="info"></param>
        private static void ReplaceFileInApplicationDirectory(String file, DeviceInfo info, bool isImport)
        {
            if (Directory.Exists(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH))
            {
                String path = Path.Combine(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH, info.Brand + "." + info.GenericSpeaker.Name + ".deviceinfo");

                if (!IsInsideDirectory(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH, path))
                {
                    return;
                }

                // Nothing is written when no file exists yet, so a replace from venue data does
                // not create library files.
                if (File.Exists(path))
                {
                    File.Delete(path);

                    if (isImport)
                    {
                        // An import copies the source file byte for byte; a replace from venue
                        // data writes the entry serialized from XML.
                        File.Copy(file, path);
                    }
                    else
                    {
                        try
                        {
                            using (FileStream stream = new FileStream(path, FileMode.Create))
                            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, NewLineOnAttributes = true }))
                            {
                                XElement root = info.ToXml();
                                root.WriteTo(writer);
                            }
                        }
                        catch (Exception exc)
                        {
                            string errMsg = string.Format("A problem occurred while replacing .deviceinfo files:\n\n{0}\n\nPlease try again, and be sure that you have access to the directory.", exc.Message);
                            new Dialog<Answer>(DialogType.Error, "Generic Speakers", errMsg, Answer.Cancel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This copies device info files from older installs to the current app directory.
        /// </summary>
        /// <param name="directory"></param>
        private static void CopyExistingGenericSpeakerFiles(string directory)
        {
            try
            {
                if (Directory.Exists(directory))
                {
                    string appPath = Application.CommonAppDataPath;
                    string commonAppDataPath = appPath + @"\..\";
                    List<string> dirs = Directory.GetDirectories(commonAppDataPath).ToList();
                    // After sorting with VersionComparer, the last directory that holds any
                    // .deviceinfo files supplies the set that is copied.
                    dirs.Sort(new VersionComparer());

                    String[] files = null;
                    foreach (string d in dirs)
                    {
                        String version = Path.Combine(d, TeltaNexStrings.GENERIC_SPEAKER_DIRECTORY);
                        if (Directory.Exists(version))
                        {
                            String[] tmp = Directory.GetFiles(version, "*.deviceinfo");

                            if (tmp.Length > 0)
                            {
                                files = tmp;
                            }
                        }
                    }

                    if (files != null && files.Length > 0)
                    {
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }

                        foreach (string f in files)
                        {
                            string newFile = Path.Combine(directory, Path.GetFileName(f));
                            // File.Copy without overwrite throws when the target exists; the
                            // exception ends the copy loop and is only logged.
                            File.Copy(f, newFile);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                TeltaNexLog.Log(ushort.MinValue, logType.success, logCategory.filesystem, logPriority.low, DateTime.Now, "Copying generic speaker files failed: ", e.Message);
            }
        }

        /// <summary>
        /// Users will use this to export .deviceinfo files to a specified directory.
        /// </summary>
        public void Export()
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = "Select a folder to store generic speaker files.";
            dlg.ShowNewFolderButton = false;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string directory = dlg.SelectedPath;
                ExportDeviceInfoFiles(directory);
            }
        }

        /// <summary>
        /// Copies all the .deviceinfo files to the application directory.
        /// </summary>
        public void ExportLibrary()
        {
            if (!Directory.Exists(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH))
            {
                Directory.CreateDirectory(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH);
            }

            ExportDeviceInfoFiles(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH);
        }

        /// <summary>
        /// Exports IDeviceInfo files to a specified directory.
        /// </summary>
        /// <param name="directory"></param>
        private void ExportDeviceInfoFiles(string directory)
        {
            if (UserCreatedDevices.Count == 0) return;

            bool pop = false;
            // This uses object.Equals, whereas the import uses !=, so a culture pushed here is
            // matched by value.
            if (!object.Equals(System.Windows.Forms.Application.CurrentCulture, TeltaNexCulture.SerializationCulture)) //if we're not already in venue culture
            {
                pop = true;
                TeltaNexCulture.PushSerializationVenueCulture(); //grab the culture for this thread; if deserializing to venue, then we'll need to go back to it at the end
            }


            try
            {
                foreach (DeviceInfo info in UserCreatedDevices)
                {
                    string file = string.Format("{0}.{1}.deviceinfo", GenericSpeakerHelpers.GenericBrandName, info.Model);
                    string path = Path.Combine(directory, file);

                    // Entries whose Model would place the file outside the chosen directory are
                    // skipped.
                    if (!IsInsideDirectory(directory, path))
                    {
                        continue;
                    }

                    try
                    {
                        using (FileStream stream = new FileStream(path, FileMode.Create))
                        using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, NewLineOnAttributes = true }))
                        {
                            XElement root = info.ToXml();
                            root.WriteTo(writer);
                        }
                    }
                    catch (Exception)
                    {
                        string errMsg = string.Format("A problem occurred while exporting generic speaker {0} file.", file);
                        new Dialog<Answer>(DialogType.Error, "Generic Speakers", errMsg, Answer.Cancel);

                        // A partly written file is removed after a failed write, so no truncated
                        // .deviceinfo remains in the folder.
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                }
            }
            finally
            {
                if (pop) TeltaNexCulture.PopVenueCulture(); //go back to the venue culture we grabbed at the start of this method;
            }
        }

        /// <summary>
        /// This synchronizes the files on disk to what is in the library.
        /// </summary>
        /// <param name="directory"></param>
        public void CleanupLibrary(string directory)
        {
            // First get a list of all the files in the library
            List<string> library = new List<string>();
            // The expected names use the generic brand and Model, matching the names written by
            // the export.
            foreach (DeviceInfo info in UserCreatedDevices)
            {
                string file = string.Format("{0}.{1}.deviceinfo", GenericSpeakerHelpers.GenericBrandName, info.Model);
                library.Add(file);
            }

            //Now delete any files on disk that are not in the library
            foreach (string libraryFile in Directory.GetFiles(directory, "*.deviceinfo"))
            {
                string diskFile = Path.GetFileName(libraryFile);
                // Path.GetFileName returns null only for a null path; if that ever happens, the
                // loop stops rather than deleting anything further.
                if (diskFile == null) break;

                if (!library.Exists(s => s.Equals(diskFile, StringComparison.OrdinalIgnoreCase)))
                {
                    File.Delete(libraryFile);
                }
            }
        }
       
        #endregion

        #region ILinqXml Members

        public void ToXml(XmlTextWriter writer)
        {
            XElement root = ToXml();
            root.WriteTo(writer);
        }

        public XElement ToXml()
        {
            XElement genSpkrRoot = new XElement("DeviceInfoManager");

            foreach (DeviceInfo info in UserCreatedDevices)
            {
                genSpkrRoot.Add(info.ToXml());
            }

            return genSpkrRoot;
        }

        //For implicit/explicit serialization during save, we only save used generic speaker descriptions
        public void SerializeUsedTemplates(XmlTextWriter writer)
        {
            XElement gsmRoot = new XElement("DeviceInfoManager");

            List<DeviceInfo> added = new List<DeviceInfo>();
            foreach (NodeCollection nc in NodeCollectionManager.Instance.GetNodeCollectionList())
            {
                DistributedFill df = nc as DistributedFill; //first pass, look for used generic speakers laid out as distributed fills
                // Only the first device of each fill is inspected, since every device in a fill
                // shares the same product.
                if ((df!=null)&&(df.IsGeneric)&&(df.AllVenueDevices.Count>0)&&(df.AllVenueDevices[0].ProductInfo!=null)) //just look at the first one in the array; no need to look at each one in fill
                {
                    DeviceInfo di = df.AllVenueDevices[0].ProductInfo.DeviceInfo as DeviceInfo;   // must be a generic speaker
                    // Each DeviceInfo is written once, even when several fills use it.
                    if ((di!=null)&&(!added.Contains(di)))
                    {
                        added.Add(di);
                        gsmRoot.Add(di.ToXml());                        
                    }
                }                
            }
            gsmRoot.WriteTo(writer);
        }


        public void FromXml(XElement r)
        {
            StringBuilder sb = new StringBuilder();
            // Every readable deviceInfo child is merged into the library: new models are added and
            // conflicting ones replace the library version.
            foreach (XElement deviceInfoElement in r.Elements("deviceInfo"))
            {
                try
                {
                    ValidateAndDeserialize(deviceInfoElement);
                }
                catch (Exception exc)
                {
                    sb.Append(Environment.NewLine + exc.Message);
                    TeltaNexLog.Log(exc);
                }
            }

            if (sb.Length > 0)
            {
                string errorMessage = "Error reading generic speakers. Problem speakers will be deleted. " + sb.ToString();
                new Dialog<Answer>(DialogType.Error, "Generic Speakers", errorMessage, Answer.Cancel);
            }

        }

        public void FromXml(XmlTextReader r)
        {
            XElement deviceInfoXmlReader = XElement.Load(r);
            // Returns early when the element is empty or has no deviceInfo children.
            if (deviceInfoXmlReader == null) return;

            IEnumerable<XElement> svmgrs = deviceInfoXmlReader.Elements("deviceInfo");
            if (svmgrs == null || svmgrs.Count() <= 0) return;

            foreach (XElement deviceInfoElement in svmgrs)
            {
                ValidateAndDeserialize(deviceInfoElement);
            }
        }

        private void ValidateAndDeserialize(XElement xml)
        {
            DeviceInfo info = new DeviceInfo();
            info.FromXml(xml);

            // Names that are in use without a conflict are left as they are, so the library
            // version wins.
            if (DeviceNameInUse(info.Model))
            {
                if (IsGenericSpeakerConflict(info))
                {
                    string message = string.Format("The generic speaker {0} in the library conflicts with version in file and has been replaced.", info.Model);
                    TeltaNexLog.Log(ushort.MinValue, logType.error, logCategory.filesystem, logPriority.low, DateTime.Now, "Generic Speaker Conflict", message);
                    // The Model is passed as the file argument; with isImport false, that argument
                    // is not used for copying.
                    Replace(info.Model, info, false);
                }
            }
            else //No conflict? Let's add it.
            {
                Add(info);

                if (info.GenericSpeaker != null)
                {
                    PassiveDeviceLoader.LoadGenericSpeaker(_productHost, info.GenericSpeaker, info);
                }
            }
        }

        #endregion
    }
}
