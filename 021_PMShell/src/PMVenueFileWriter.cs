using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.AVB;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using PMAccessControl;
using PMComponents.ViewModels;
using Utilities;
using System.Xml;
using System.Xml.Linq;
using Application = System.Windows.Application;

namespace PMShell
{
    /// <summary>
    /// This is the main class for writing out Performance Manager Venue Files.
    /// It contains methods to open and close a .5PM file, initialize it, and write the various sections to the file.
    /// </summary>
    public class PMVenueFileWriter : IVenueFileWriter
    {        
        /// <summary>
        /// Must pass NotifyCB as a parameter when notification of write completion is desired
        /// </summary>
        /// <param name="args">parameters can be specified if needed</param>
        /// <returns>true or false</returns>
        public delegate bool NotifyCB(System.EventArgs args);

        #region private data...

        private readonly IVenuePresetRecall _venueRecall;
        private readonly ISupportSchedulerIO _schedulerIO;
        private readonly INodeAggregator _nodeAggregator;
        private readonly IVenueModel _venueModel;
        private readonly IExplorer _explorer;
        private readonly IGenericSpeakerManager _genericSpekaerManager;
        private readonly FileStream _venueFile;
        /// <summary>
        /// Collects one VenueFileEntry per section in write order; Close writes them back as the
        /// index, so its count must not exceed _numberOfEntries or the index would run past the
        /// reserved area into section data.
        /// </summary>
        private readonly List<VenueFileEntry> _tableOfContents;
        private readonly Int32 _numberOfEntries;

        #endregion
        #region constructor

        /// <summary>
        /// This constructor does almost all of the work for this class. It opens a ".5PM" file for writing,
        /// and then positions the file pointer at the beginning of the first venue section byte. The
        /// file pointer will remain pointing at there until all the 'write...' methods are called,
        /// so that each section will be written out at the correct location in the file. There
        /// is no need for the client to 'WriteData' to seek to the correct location, it will have already
        /// been done at construction.
        /// </summary>
        /// <param name="venueFileName">The name of the venue file to open for writing. Allows full path and extension to be specified.</param>
        /// <param name="numEntries">The max number of sections that may be written to this file. This will include every time that WriteData is called.</param>
        public PMVenueFileWriter(string venueFileName, Int32 numEntries, IVenuePresetRecall venueRecall, ISupportSchedulerIO schedulerIO, INodeAggregator nodeAggregator, IVenueModel venueModel, IExplorer explorer, IGenericSpeakerManager genericSpeakerManager)
        {
            // All collaborators are required up front because the write methods dereference them
            // without checking for null.
            if (string.IsNullOrEmpty(venueFileName) ||
                                                    venueRecall == null ||
                                                    schedulerIO == null ||
                                                    nodeAggregator == null ||
                                                    venueModel == null ||
                                                    explorer == null ||
                                                    genericSpeakerManager == null)
            {
                throw new System.ArgumentNullException("VenueFileWriter constructor.");
            }

            // open the file stream for write...
            try
            {
                // FileMode.Create truncates an existing file of the same name, so any previous
                // venue is lost as soon as this writer is built.
                _venueFile = new FileStream(venueFileName, FileMode.Create);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new UnauthorizedAccessException("Unable to create FileStream", e);
            }

            // mark how many entries can be written to this file...
            _numberOfEntries = numEntries;
            _venueRecall = venueRecall;
            _schedulerIO = schedulerIO;
            _nodeAggregator = nodeAggregator;
            _venueModel = venueModel;
            _explorer = explorer;
            _genericSpekaerManager = genericSpeakerManager;


            // Sections start after the reserved header and index area: a 12-byte header plus 33
            // bytes per entry slot. With numEntries of 10 that is 12 + 330, so the first section
            // begins at byte 342. Close later seeks back to byte 0 and fills this area in.
            _venueFile.Seek(12 + _numberOfEntries * 33, SeekOrigin.Begin);
            // create a place to keep track of all the venue file entries as they're added to the file...
            _tableOfContents = new List<VenueFileEntry>(_numberOfEntries);
        }


        #endregion
        #region public methods

        #region IVenueFileWriter implementation

        /// <summary>
        /// Write the venue file header.
        /// </summary>
        public void WriteVenueHeader()
        {
            FileHelper.WriteVenueHeader(this._venueFile, this._tableOfContents);
        }

        /// <summary>
        /// This method is used to write out the venue recall collection.
        /// </summary>
        public void WriteVenueRecalls()
        {
            // Each section is serialized to memory first and then handed to FileHelper, which
            // records its entry and places it at the current file position.
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            MasterVenueRecallCollection myRecallCollection = _venueRecall.GetVenuePresetCollection();
            myRecallCollection.ToXml(writer);
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.VenueRecalls, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        /// <summary>
        /// This method is used to write out the access control settings of the venue.
        /// </summary>
        public void WriteAccessControl()
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            PMAccessControlManager.ToXml(writer);
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.AccessControl, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        /// <summary>
        /// not used
        /// </summary>
        public void WriteLinks()
        {
        }

        /// <summary>
        /// Used to write Room Group info to venue file.
        /// </summary>
        public void WriteRoomCombine(
            ICombinableRoomManager combinableRoomManager,
            IPartitionManager partitionManager,
            IRoomGroupsToPOMappingStore roomGroupsToPOMappingStore,
            IRoomConfigManager roomConfigManager)
        {
            // If any manager is missing, or the combinable-room XML is null, no RoomGroups entry
            // is written at all, not even an empty one.
            if (combinableRoomManager == null || partitionManager == null || roomGroupsToPOMappingStore == null || roomConfigManager == null)
                return;

            XElement xelmRtn = combinableRoomManager.ToXml();
            if (xelmRtn == null)
                return;

            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);

            // Partition, mapping and room-config XML are nested as children of the combinable-room
            // element so that all four go into one section.
            xelmRtn.Add(partitionManager.ToXml());
            xelmRtn.Add(roomGroupsToPOMappingStore.ToXml());
            xelmRtn.Add(roomConfigManager.ToXml());

            xelmRtn.WriteTo(writer);
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.RoomGroups, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        /// <summary>
        /// This method is used to write out the NodeCollections that contain all the major devices that
        /// describe this particular venue, one entry per collection.
        /// </summary>
        public void WriteDeviceGroups(List<NodeCollection> nodeCollections)
        {
            try
            {
                // push to log devices in consistent language by serializing them in Venue Culture
                TeltaNexCulture.PushSerializationVenueCulture();

                MemoryStream memoryStream = new MemoryStream();
                XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
                // One memory stream and writer are shared by every collection here. Whether
                // earlier content is resent with each entry depends on how CreateVenueFileEntry
                // treats the stream, so keep this sharing in mind when changing either side.
                foreach (NodeCollection nodeCollection in nodeCollections)
                {
                    nodeCollection.ToXml(writer);
                    writer.Flush();
                    FileHelper.CreateVenueFileEntry(EntryType.NodeCollection, memoryStream, true, this._venueFile, this._tableOfContents);
                }
            }
            finally
            {
                TeltaNexCulture.PopVenueCulture();
            }
        }

        /// <summary>
        /// This method is used to write out NodeCollection that contains all the devices that are in this venue.
        /// </summary>
        public bool WriteDevices()
        {
            var v = _nodeAggregator.Root.AllVenueDevices;
            return WriteDevices(v);
        }

        /// <summary>
        /// This method is used to write out NodeCollection that contains the passed in devices
        /// passed that are in venueList.
        /// </summary>
        public bool WriteDevices(IList<IVenueDevice> deviceList)
        {
            // One stream and writer are shared by the whole device loop; WriteDevice adds one
            // NodeMCPUsed entry per device.
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            foreach (IVenueDevice device in deviceList)
            {
                WriteDevice(memoryStream, writer, device);
            }
            return true;
        }

        public bool WriteDevices(INodeCollection deviceList)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            foreach (IVenueDevice device in deviceList)
            {
                WriteDevice(memoryStream, writer, device);
            }
            return true;
        }

        public void WriteCustomControlPanels(List<string> panelNames)
        {
            FormId formId;
            var panelIds = new List<FormId>();
            foreach (string panelName in panelNames)
            {
                formId = ControlPanels.CustomPanelModel.Instance.GetCustomPanelFormId(panelName);
                if (formId != null && !formId.IsEmpty)
                    panelIds.Add(formId);
            }
            // Names are turned into FormIds on the calling thread, and then the panels are
            // serialized on the UI thread, since they belong to the WPF application.
            Application.Current.Dispatcher.Invoke(() => this.WriteCustomControlPanels(panelIds));

        }

        /// <summary>
        /// This method is used to write out all of the CustomControlPanels available in the venue.
        /// </summary>
        public void WriteCustomControlPanels(List<FormId> panelIds)
        {
            FormId formId;
            CustomControlPanel panel;

            // Panel images are marked under a fresh collection tag before anything is serialized,
            // so the image library can tell which images are in use. This pass must come before
            // the serialization loop.
            ImageLibrarian.Instance.SetNextGarbageCollectionTag();

            foreach (FormId panelId in panelIds)
            {
                formId = panelId;
                panel = ControlPanels.CustomPanelModel.Instance.GetCustomPanel(formId);
                if (panel == null)
                    continue;

                panel.MarkImages();
            }


            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            // A panel missing from the model is skipped in both passes, so nothing is written for
            // it and no entry is added.
            foreach (FormId panelId in panelIds)
            {
                formId = panelId;
                panel = ControlPanels.CustomPanelModel.Instance.GetCustomPanel(formId);
                if (panel == null)
                    continue;

                panel.ToXml(writer);
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.CustomControl, memoryStream, true, this._venueFile,
                    this._tableOfContents);
            }
        }

        public void WriteMasterControlPanels(List<string> panelNames)
        {
            WriteMasterControlPanelsCB(panelNames, null, null, null);
        }

        public void WriteMasterControlPanelsCB(List<string> panelNames, NotifyCB notifyCB, object owner, System.EventArgs args)
        {
            FormId formId;
            var panelIds = new List<FormId>();
            foreach (string panelName in panelNames)
            {
                formId = ControlPanels.MasterControlPanelManager.Instance.GetFormId(panelName);
                if (formId != null && !formId.IsEmpty)
                    panelIds.Add(formId);
            }
            // Names are resolved on the calling thread, and then the panels are written on the
            // dispatcher thread. Invoke blocks until the write has finished.
            Application.Current.Dispatcher.Invoke(() => this.WriteMasterControlPanelsCB(panelIds, notifyCB, owner, args));

        }

        public void WriteMasterControlPanels(List<FormId> panelIds)
        {
            WriteMasterControlPanelsCB(panelIds, null, null, null);
        }

        /// <summary>
        /// This method is used to write out the given MasterControlPanels of the venue.
        /// </summary>
        public void WriteMasterControlPanelsCB(List<FormId> panelIds, NotifyCB notifyCB, object owner, System.EventArgs args)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            foreach (FormId panelId in panelIds)
            {
                ControlPanels.MasterControlPanelItem mcpi = ControlPanels.MasterControlPanelManager.Instance.GetPanel(panelId);
                if (mcpi == null)
                    continue;

                mcpi.ToXml(writer, null, panelId);
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.MasterControl, memoryStream, true, this._venueFile, this._tableOfContents);
            }
        }

        public void WriteImageLibrarian()
        {
            WriteImageLibrarianCB(null, null, null);
        }

        public void WriteImageLibrarianCB(NotifyCB notifyCB, object owner, System.EventArgs args)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            writer.WriteStartElement("ImageLibrarian");

            ImageLibrarian.Instance.ToXml(writer);

            writer.WriteEndElement();
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.ImageLibrarian, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        /// <summary>
        /// This method is used to write out the venue model information that comprises view/layout
        /// information about all the devices in the venue.
        /// </summary>
        public void ExportVenueModel(IList<ISimpleVenueItem> models)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            _venueModel.ExportToXml(models, writer);
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.Explorer, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        public void WriteVenueModel(IVenueModel venueModel = null)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            // An explicit model takes precedence over the injected one. If both are null, an
            // Explorer entry is still written, with an empty body.
            if (venueModel == null && _venueModel != null)
            {
                _venueModel.ToXml(writer);
            }
            else
                if (venueModel != null)
                    venueModel.ToXml(writer);
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.Explorer, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        public void WriteOpenedWindows(List<Utilities.FormStateCollection> openedWindows)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            XElement xelmRtn = WindowSets.ToXml(openedWindows);
            xelmRtn.WriteTo(writer);
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.WindowPositions, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        public void WriteVenueViews(IList<IVenueViewInfo> venueList)
        {
            WriteVenueViewsCB(venueList, null, null, null);
        }

        public void WriteVenueViewsCB(IList<IVenueViewInfo> venueList, NotifyCB notifyCB, object owner, System.EventArgs args)
        {
            foreach (IVenueViewInfo venueView in venueList)
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
                // A view that does not implement IStreamXml still produces a VenueView entry, only
                // with no content, so the number of entries always matches the number of views.
                IStreamXml ixml = venueView as IStreamXml;
                if (ixml != null)
                    ixml.ToXml(writer);
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.VenueView, memoryStream, true, this._venueFile, this._tableOfContents);
            }
        }

        public void WriteScheduler()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
                _schedulerIO.ToXml(writer);
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.Scheduler, memoryStream, true, this._venueFile, this._tableOfContents);
            }
        }

        public void WriteLogicStatements(List<LogicStatement> logicStatements)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
                writer.WriteStartElement("LogicStatements");
                // StatementCount is written only when there are statements; a null or empty list
                // gives a bare LogicStatements element.
                if (logicStatements != null && logicStatements.Count > 0)
                {
                    writer.WriteAttributeString("StatementCount", logicStatements.Count.ToString());
                    foreach (LogicStatement statement in logicStatements)
                    {
                        statement.ToXML(writer, true);
                    }
                }
                writer.WriteEndElement();
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.VenueStatements, memoryStream, true, this._venueFile, this._tableOfContents);
            }
        }

        public void WriteVenueInfoStore()
        {
            // Returns without any entry when there is no venue storage, so the file holds one
            // fewer section than usual.
            if (TeltaNexApplication.VenueStorage == null) return;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
                writer.WriteStartElement("VenueStorage");
                if (TeltaNexApplication.VenueStorage != null)
                {
                    TeltaNexApplication.VenueStorage.ToXml(writer);
                }
                writer.WriteEndElement();
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.VenueInfoStore, memoryStream, true, this._venueFile, this._tableOfContents);
            }
        }

        public bool WriteBandpassAssociations(List<NodeCollection> nodeCollection)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);

                // Only collections that implement IHaveICircuits take part; the others are dropped
                // silently.
                List<IHaveICircuits> nodes = nodeCollection.OfType<IHaveICircuits>().ToList();
                XElement xml = BandpassHelper.SerializeAssociations(nodes);
                xml.WriteTo(writer);
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.BandpassAssociations, memoryStream, true, this._venueFile, this._tableOfContents);
            }
            return true;
        }

        public void WriteEQMapping()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
                writer.WriteStartElement("EQMappingStorage");
                EQTuningPanelViewModel.WriteEQMapping(writer);
                writer.WriteEndElement();
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.EQMappingStorage, memoryStream, true, this._venueFile, this._tableOfContents);
            }
        }

        public void WriteVenueGroups()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
                writer.WriteStartElement("VenueGroupsStorage");
                GroupingToolboxViewModel.WriteVenueGroups(writer);
                writer.WriteEndElement();
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.VenueGroupsStorage, memoryStream, true, this._venueFile, this._tableOfContents);
            }
        }

        public void WriteUserGroups()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
                writer.WriteStartElement("UserGroupsStorage");
                GroupingToolboxViewModel.WriteUserGroups(writer);
                writer.WriteEndElement();
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.UserGroupsStorage, memoryStream, true, this._venueFile, this._tableOfContents);
            }
        }

        public void WriteRackTemplates()
        {
            TelnetLog.Assert(RackTemplateManager.Instance != null);
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            XElement xelmRtn = RackTemplateManager.Instance.SerializeUsedTemplates();
            xelmRtn.WriteTo(writer);
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.RackTempalatesStorage, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        public void WriteGenericSpeakerManager()
        {
            TelnetLog.Assert(RackTemplateManager.Instance != null);
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            _genericSpekaerManager.SerializeUsedTemplates(writer);
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.GenericSpeakerStorage, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        /// <summary>
        /// This method is used to write out the venue options of every page of the venue options
        /// to VenuePreferences section of the venue.
        /// </summary>
        public void WriteVenuePreferences(ITimeZoneSettings timeZoneInfo, IFileVersionSettings fileVersionInfo,
            IGeneralVenueOptions generalOptions, Venue.ISelfHealingVenueOptions selfHealingOptions,
            Venue.IAudioVenueOptions audioOptions, IRoomColorSettings roomColorSettings)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            writer.WriteStartElement("VenuePreferences");
            // The general options are attributes of this element, so they come before any child.
            generalOptions.ToXml(writer);
            timeZoneInfo.ToXml(writer);
            fileVersionInfo.ToXml(writer);
            selfHealingOptions.ToXml(writer);
            audioOptions.ToXml(writer);
            roomColorSettings.ToXml(writer);
            writer.WriteEndElement();
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.VenuePreferences, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        public void WriteBLULinkBus(IBLULinkBusManager blu)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter writer = FileHelper.CreateXMLWriter(memoryStream);
            writer.WriteStartElement("BLULinkBusInfo");
            blu.ToXml(writer);
            writer.WriteEndElement();
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.BLULinkBusInfo, memoryStream, true,this._venueFile, this._tableOfContents);
        }

        /// <summary>
        /// This method closes the venue file and ensures that the header and entry information
        /// is written properly to the beginning of the file.
        /// </summary>
        /// <returns>true if the header and index were written successfully</returns>
        public bool Close()
        {
            // Stays false when the stream can no longer write or seek, or when writing the index
            // throws. The file is closed in every case, so this writer cannot be used afterwards.
            bool successful = false;
            try
            {
                // if the file is in a state where we can write stuff to it!!!
                if (_venueFile.CanWrite && _venueFile.CanSeek)
                {
                    // write the table of contents out!
                    WriteHeaderAndIndex();
                    successful = true; // immediately, because any exception has thrown by WriteHeaderAndIndex
                }
                else
                {
                    TelnetLog.Fail("Could not write file header, file already closed");
                }
            }
            catch (Exception e)
            {
                ExceptionTracker.Send(e);
                TelnetLog.Fail("An exception occured while closing the venue file - " + e);
            }
            finally
            {
                // closing the file will automatically flush what needs to be flushed
                _venueFile.Close();
            }
            return successful;
        }

        #endregion

        #endregion
        #region protected methods

        /// <summary>
        /// Must run only after every section is written, since it moves the file pointer back to 0.
        /// Any section written afterwards would overwrite the header instead of appending.
        /// </summary>
        protected void WriteHeaderAndIndex()
        {
            this._venueFile.Seek(0, SeekOrigin.Begin);
            // The header records _numberOfEntries, the reserved slot count, not how many entries
            // were written. Slots left unused stay as whatever bytes the file already held there.
            PMVenueFileHeader header = new PMVenueFileHeader(this._numberOfEntries, 4.0f, 0xDEADBEEF);
            // Exactly 12 and 33 bytes are written here, matching the offset arithmetic in the
            // constructor; changing either size means changing both places.
            this._venueFile.Write(header.ToByteArray(), 0, 12);
            // time to write the venue entries
            foreach (VenueFileEntry singleEntry in this._tableOfContents)
            {
                this._venueFile.Write(singleEntry.ToByteArray(), 0, 33);
            }            
        }

		/// <summary>
		/// Writes a single device as a Node entry
		/// </summary>
		private void WriteDevice(MemoryStream memoryStream, XmlTextWriter writer, IVenueDevice device)
		{
			// Each device becomes its own Node section: the Name attribute, then any venue data,
			// then the device's own XML.
			writer.WriteStartElement("Node");
			writer.WriteAttributeString("Name", device.Name);
			IHaveVenueData idhvd = device as IHaveVenueData;
			if (idhvd != null)
			{
				idhvd.VenueData.ToXml(writer);
			}
			device.ToXml(writer);
			writer.WriteEndElement();
			writer.Flush();
			FileHelper.CreateVenueFileEntry(EntryType.NodeMCPUsed, memoryStream, true, this._venueFile, this._tableOfContents);
		}

        internal void WritePresets(IPresetConfigurationViewModel presetVM)
        {
            if (presetVM == null || presetVM.VenueXMLWriter == null)
                return;

            XElement xelmRtn = new XElement("Presets");
            XElement xe = presetVM.VenueXMLWriter.GenerateXML(false);
            xelmRtn.Add(xe);

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // A plain XmlWriter is used here instead of FileHelper.CreateXMLWriter, so the
                // output settings may differ from the other sections.
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(ms))
                {
                    xelmRtn.WriteTo(writer);
                    writer.Flush();
                    FileHelper.CreateVenueFileEntry(EntryType.PresetsStore, ms, true, this._venueFile, this._tableOfContents);
                }
            }
        }

        internal void WriteVenueNode(IFunctionStateVariableFactory fsvFactory)
        {
            XElement xelmRtn = new XElement("VenueNode");
            xelmRtn.Add(fsvFactory.ToXml());

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(ms))
                {
                    xelmRtn.WriteTo(writer);
                    writer.Flush();
                    FileHelper.CreateVenueFileEntry(EntryType.VenueFsv, ms, true, this._venueFile, this._tableOfContents);
                }
            }
        }

        internal void WriteCrownFsvStore(ICrownFunctionSVStore crownFsvStore)
        {
            XElement xelmRtn = new XElement("CrownFsvStore");
            xelmRtn.Add(crownFsvStore.ToXml());

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(ms))
                {
                    xelmRtn.WriteTo(writer);
                    writer.Flush();
                    FileHelper.CreateVenueFileEntry(EntryType.CrownFsvStore, ms, true, this._venueFile, this._tableOfContents);
                }
            }
        }

        //we need to be able to write out these free standing Talker Infos not referenced by VenueNodes
        internal void WriteAVBStreams()
        {
            var memoryStream = new MemoryStream();
            var writer = FileHelper.CreateXMLWriter(memoryStream);
            var xelmRtn = new XElement("AVBStreams");

            // Each configured talker is written as a StreamIDWithType element followed by its own
            // XML, preceded by a NumStreams count. With no talkers, an empty AVBStreams element is
            // still written.
            var talkerStreams = EthernetAVUtilities.GetAllConfiguredHiQNetTalkers(null);
            if (talkerStreams != null && talkerStreams.Count > 0)
            {
                var numStreamsNode = new XElement("NumStreams", talkerStreams.Count);
                xelmRtn.Add(numStreamsNode);
                foreach (var talkerStream in talkerStreams.Values)
                {
                    var idNode = new XElement("StreamIDWithType", talkerStream.StreamIDWithType);
                    XElement talkerNode = talkerStream.ToXml();
                    xelmRtn.Add(idNode);
                    xelmRtn.Add(talkerNode);
                }
            }
            xelmRtn.WriteTo(writer);
            writer.Flush();
            FileHelper.CreateVenueFileEntry(EntryType.AVBStreams, memoryStream, true, this._venueFile, this._tableOfContents);
        }

        internal void WriteNonHiQnetAVBManager(INonHiQNetAVBTalkerStreamManager nonHiQnetAVBManager)
        {
            using (var memoryStream = new MemoryStream()) 
            {
                var writer = FileHelper.CreateXMLWriter(memoryStream);
                writer.WriteStartElement("NonHiQnetAVBManager");
                nonHiQnetAVBManager.ToXml(writer);
                writer.WriteEndElement();
                writer.Flush();
                FileHelper.CreateVenueFileEntry(EntryType.NonHiQnetAVBStorage, memoryStream, true, this._venueFile, this._tableOfContents);
            }
        }
        #endregion
    }
}
