/*
 * Keeps the single process-wide library of rack templates and moves it between memory, .rack files
 * and a project's XML. Templates live in an observable collection. Import parses each file into a
 * RackTemplate, then adds it, skips it or replaces an existing one after asking the user. Export
 * writes each non-VRack template to a file named after it. Removals and replacements raise
 * TemplateRemoved and TemplateReplaced, and Replace, Delete and the dialog import mark Caretaker
 * dirty. File reading and writing switch to the serialization culture and restore the previous
 * culture in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Foundation;
using Foundation.Interfaces;
using Utilities;

using TELTANEX.VALRIBEX.Storage.Interfaces;
using Storage.RackBuilder;

namespace TELTANEX.VALRIBEX.Storage
{
    public class RackTemplateManager : IRackTemplateManager, ILinqXml, IHaveDefaultState, IDependency, IImprtExportLibrary
    {
        #region Singleton

        /// <summary>
        /// Created on first access; with the constructor private, this property is the only way to
        /// obtain a manager.
        /// </summary>
        public static RackTemplateManager Instance 
        { 
            get 
            {
                if (_instance == null)
                {
                    _instance = new RackTemplateManager();
                }
                return _instance;
            } 
        }
        private static RackTemplateManager _instance = null;

        private RackTemplateManager()
        {
            Templates = new System.Collections.ObjectModel.ObservableCollection<IRackTemplate>();
        }

        #endregion

        #region IRackTemplateManager
        
        public ObservableCollection<IRackTemplate> Templates { get; private set; }

        /// <summary>
        /// Raised once per template by Delete and ClearLibrary, after the template has left
        /// Templates.
        /// </summary>
        public event TemplateRemovedEvent TemplateRemoved
        {
            add
            {
                _templateRemoved += value;
            }
            remove
            {
                _templateRemoved -= value;
            }
        }
        private TemplateRemovedEvent _templateRemoved = null;

        /// <summary>
        /// Raised by Replace with the old and the new template, after the new one has taken the old
        /// one's slot.
        /// </summary>
        public event TemplateReplacedEvent TemplateReplaced
        {
            add
            {
                _templateReplaced += value;
            }
            remove
            {
                _templateReplaced -= value;
            }
        }
        private TemplateReplacedEvent _templateReplaced = null;

        public IRackTemplate Lookup(string name)
        {
            // SingleOrDefault returns null when no name matches exactly, and throws
            // InvalidOperationException when two templates share the name. The comparison is
            // case-sensitive.
            return Templates.SingleOrDefault(t => t.Name.Equals(name));
        }
        
        /// <summary>
        /// A stored template with this name wins regardless of mode. Otherwise 2- and 4-output
        /// wiring modes get a new VRack template object on each call, and any other mode logs a
        /// failure and returns null.
        /// </summary>
        public IRackTemplate Lookup(string name, VRackOutputWiringModes mode)
        {
            IRackTemplate template = Templates.SingleOrDefault(t => t.Name.Equals(name));
            if (template != null)
            {
                return template;
            }

            if (VRackTemplate.IsVRack2OutputWiringMode(mode))
            {
                return new VRack2ChannelTemplate();
            }
            else if (VRackTemplate.IsVRack4OutputWiringMode(mode))
            {
                return new VRack4ChannelTemplate();
            }
            else
            {
                TelnetLog.Fail("RackTemplateManager.Lookup() failed to find anything");
                return null;
            }   
        }
        
        public void Add(IRackTemplate template)
        {
            // There is no duplicate check here; the import loop and FromXml call Contains before
            // adding.
            Templates.Add(template);
        }

        /// <summary>
        /// The new template keeps the old one's position in the collection. When no template has
        /// exactly oldName, nothing changes: there is no dirty flag and no event.
        /// </summary>
        public void Replace(string oldName, IRackTemplate newTemplate)
        {
            IRackTemplate old = Lookup(oldName);
            int index = Templates.IndexOf(old);
            if (index > -1)
            {
                Templates[index] = newTemplate;
                Caretaker.Instance.SetIsDirtyManually();
                if (_templateReplaced != null)
                {
                    _templateReplaced(old, newTemplate);
                }
            }
        }

        public void Delete(IRackTemplate template)
        {
            // Runs even when the template is not in the collection; the file deletion, dirty flag
            // and TemplateRemoved event still follow.
            Templates.Remove(template);
            
            // Remove file in default export directory if it exists
            string fileName = string.Format("{0}.rack", template.Name);
            // No path is built from a name with characters invalid in file names. For example, a
            // template called Stage L maps to Stage L.rack in RACK_TEMPLATE_PATH.
            if (IsPlainFileName(fileName))
            {
                string fullfileName = System.IO.Path.Combine(TeltaNexStrings.RACK_TEMPLATE_PATH, fileName);
                if (System.IO.File.Exists(fullfileName))
                {
                    System.IO.File.Delete(fullfileName);
                }
            }

            Caretaker.Instance.SetIsDirtyManually();
            
            FireTemplateRemovedEvent(template);
        }

        /// <summary>
        /// Check for existence of a rack template by name, ignoring case and surrounding whitespace.
        /// </summary>
        public bool Contains(string name)
        {
            // Stored names are lowercased but not trimmed. A stored name " Main " is therefore not
            // matched by "main", while "main " matches "Main".
            var nameToCheck = name.Trim().ToLower();
            return Templates.Any(t => t.Name.ToLower().Equals(nameToCheck));
        }

        public void Clear()
        {
            // Empties the collection only: no TemplateRemoved events, no dirty flag and no file
            // changes.
            Templates.Clear();
        }

        /// <summary>
        /// Removes every template not referenced by a node collection. It then deletes library
        /// .rack files whose names no longer match a remaining template.
        /// </summary>
        public void ClearLibrary()
        {
            // Templates still assigned to an IHaveRackTemplate node collection are kept; each is
            // listed once.
            List<IRackTemplate> removalBlackList = new List<IRackTemplate>();
            foreach (IHaveRackTemplate haveTemplate in NodeCollectionManager.Instance.GetNodeCollectionList().OfType<IHaveRackTemplate>())
            {
                if (haveTemplate != null && haveTemplate.Template != null)
                {
                    if (!removalBlackList.Contains(haveTemplate.Template))
                    {
                        removalBlackList.Add(haveTemplate.Template);
                    }
                }
            }


            // Iterates over a copy, because removing from Templates while enumerating it would
            // throw.
            List<IRackTemplate> templates = Templates.ToList();
            foreach (IRackTemplate template in templates)
            {
                if (!removalBlackList.Contains(template))
                {
                    Templates.Remove(template);
                    FireTemplateRemovedEvent(template);
                }
            }

            try
            {
                if (System.IO.Directory.Exists(TeltaNexStrings.RACK_TEMPLATE_PATH))
                {
                    string[] rackFiles = System.IO.Directory.GetFiles(TeltaNexStrings.RACK_TEMPLATE_PATH, "*.rack");
                    foreach (string rackFile in rackFiles)
                    {
                        string name = Path.GetFileNameWithoutExtension(rackFile);
                        // Exact, case-sensitive match on the file name without its extension; for
                        // example Main.rack survives only if a template is named Main.
                        if (!Templates.Any(tt => tt.Name == name))
                        {
                            File.Delete(rackFile);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A file-system error here is only logged; the templates removed above stay
                // removed and their events have already fired.
                TelnetLog.Fail(ex.ToString());
            }
        }

        public void Import()
        {
            var fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Title = "Select Custom Rack Files";
            fileDialog.Filter = "Custom Rack Files|*.rack;";
            fileDialog.Multiselect = true;

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImportRackFiles(fileDialog.FileNames, false);
                // Set after OK even when every chosen file was skipped or failed to load.
                Caretaker.Instance.SetIsDirtyManually();
            }
        }

        public void Import(string directory)
        {
            // First copies .rack files from an earlier installation's folder into directory, so
            // the import below picks them up too.
            RackTemplateManager.CopyExistingRackTemplates(directory);
            if (System.IO.Directory.Exists(directory))
            {
                string[] rackFiles = System.IO.Directory.GetFiles(directory, "*.rack");
                ImportRackFiles(rackFiles, false);
            }
        }

        public void ImportLibrary()
        {
            try
            {
                if (System.IO.Directory.Exists(TeltaNexStrings.RACK_TEMPLATE_PATH))
                {
                    string[] rackFiles = System.IO.Directory.GetFiles(TeltaNexStrings.RACK_TEMPLATE_PATH, "*.rack");
                    // Passing true suppresses the obsolete-amplifier message for files found in
                    // the library folder.
                    ImportRackFiles(rackFiles, true);
                }
            }
            catch (System.Exception ex)
            {
                TelnetLog.Fail(ex.ToString());
            }
        }

        private void ImportRackFiles(string[] rackFiles, bool fromCopyUp)
        {
            // An empty array returns before the culture is touched.
            if (rackFiles != null && rackFiles.Length == 0)
            {
                return;
            }
            
            bool isDifferentCulture = false;
            // Files are parsed under the serialization culture, so numbers read the same whatever
            // the user's culture. The flag makes finally pop only what was pushed here.
            if (System.Windows.Forms.Application.CurrentCulture != global::Utilities.TeltaNexCulture.SerializationCulture)
            {
                isDifferentCulture = true;
                global::Utilities.TeltaNexCulture.PushSerializationVenueCulture();
            }

            try
            {
                // Do the import of the Custom Rack files into the Custom Rack library.
                foreach (string file in rackFiles)
                {
                    RackTemplate template = new RackTemplate();
                    XElement xle = XElement.Load(file);
                    template.FromXml(xle);

                    // Check for obsolete amplifiers
                    bool hasObsoleteAmplifier = template.ProductNames.Any(p => p == "I-Tech Series" || p == "Macro Tech i Series");
                    // Only the obsolete file is skipped; files after it in the batch are still
                    // imported.
                    if (hasObsoleteAmplifier)
                    {
                        // This is simply informational. Bad Custom Racks are possible from old versions of HiQnet Performance and
                        // we don't want to give the message when importing them.
                        if (!fromCopyUp)
                        {
                            string msg = string.Format("Custom Rack {0} has obsolete amplifiers and will not be added to library.", template.Name);
                            WPFMessageBox.Show(TeltaNexStrings.APP_NAME, msg, WPFMessageBoxButtons.OK);
                        }
                        continue;
                    }

                    // Check for duplicates
                    if (Contains(template.Name))
                    {
                        // Contains ignores case, so a file whose template is named main triggers
                        // this prompt when Main exists.
                        string msg = string.Format("A Custom Rack named '{0}' already exists. Would you like to keep the existing Custom Rack or replace it?\n\nSelect 'Yes' to keep the existing rack. Select 'No' to replace it.", template.Name);
                        WPFMessageBoxResult msgResult = WPFMessageBox.Show(TeltaNexStrings.APP_NAME, msg, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                        if (msgResult == WPFMessageBoxResult.Yes)
                        {
                            continue;
                        }
                        else if (msgResult == WPFMessageBoxResult.No)
                        {
                            Replace(template.Name, template);
                            continue;
                        }
                        else
                        {
                            // Any result other than Yes or No ends the whole batch: the remaining
                            // files are not read, and finally still restores the culture.
                            return;
                        }
                    }

                    // Add it to the library
                    Add(template);
                }
            }
            catch (System.Xml.XmlException ex)
            {
                // An exception from any file ends the batch at that point; templates added from
                // earlier files stay in the library.
                EventLog.TeltaNexLog.Log(ex);
                WPFMessageBox.Show(TeltaNexStrings.APP_NAME, "A Custom Rack file was corrupted and could not be loaded.", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
            }
            catch (System.UnauthorizedAccessException ex)
            {
                EventLog.TeltaNexLog.Log(ex);
                WPFMessageBox.Show(TeltaNexStrings.APP_NAME, "Access to a Custom Rack file was denied.", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
            }
            catch (System.Exception ex)
            {
                // Other exceptions are only logged, with no message box. This includes
                // NullReferenceException from a file missing a required attribute.
                EventLog.TeltaNexLog.Log(ex);
            }
            finally
            {
                if (isDifferentCulture)
                {
                    // Restores the caller's culture on every exit, including the early return when
                    // the user ends the batch.
                    global::Utilities.TeltaNexCulture.PopVenueCulture();
                }
            }
        }

        public void Export()
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.Description = "Select a folder to store Custom Rack files.";
            folderDialog.ShowNewFolderButton = false;

            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string directory = folderDialog.SelectedPath;
                ExportRackFiles(directory);
            }
        }

        public void Export(string directory)
        {
            if (!System.IO.Directory.Exists(directory))
            {
                // Unlike the dialog path, a missing target folder is created here.
                System.IO.Directory.CreateDirectory(directory);
            }

            ExportRackFiles(directory);
        }
                
        public void ExportLibrary()
        {
            try
            {
                if (!System.IO.Directory.Exists(TeltaNexStrings.RACK_TEMPLATE_PATH))
                {
                    System.IO.Directory.CreateDirectory(TeltaNexStrings.RACK_TEMPLATE_PATH);
                }

                ExportRackFiles(TeltaNexStrings.RACK_TEMPLATE_PATH);
            }
            catch (System.Exception ex)
            {
                // Errors creating the folder are logged here; ExportRackFiles reports per-file
                // failures itself with a message box.
                TelnetLog.Fail(ex.ToString());
            }
        }

        private void ExportRackFiles(string directory)
        {
            bool isDifferentCulture = false;
            if (System.Windows.Forms.Application.CurrentCulture != global::Utilities.TeltaNexCulture.SerializationCulture)
            {
                isDifferentCulture = true;
                global::Utilities.TeltaNexCulture.PushSerializationVenueCulture();
            }

            try
            {
                foreach (IRackTemplate template in Templates)
                {
                    // VRack templates are not written; Lookup builds them from the wiring mode
                    // when no stored template matches.
                    if (template is VRackTemplate)
                    {
                        continue;
                    }

                    string fileName = string.Format("{0}.rack", template.Name);
                    // A template whose name cannot form a file name is logged and skipped, and the
                    // loop moves on to the next one.
                    if (!IsPlainFileName(fileName))
                    {
                        TelnetLog.Fail(string.Format("Custom Rack '{0}' has a name that cannot be used as a file name and was not exported.", template.Name));
                        continue;
                    }
                    string fullFileName = System.IO.Path.Combine(directory, fileName);

                    try
                    {
                        // FileMode.Create overwrites an existing file of the same name.
                        using (var fs = new System.IO.FileStream(fullFileName, System.IO.FileMode.Create))
                        {
                            System.Xml.XmlWriterSettings xws = new System.Xml.XmlWriterSettings();
                            xws.Indent = true;
                            xws.NewLineOnAttributes = true;

                            using (System.Xml.XmlWriter xw = System.Xml.XmlWriter.Create(fs, xws))
                            {
                                XElement xle = template.ToXml();
                                xle.WriteTo(xw);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        string msg = string.Format("A problem occurred while exporting rack files:\n\n{0}\n\nPlease choose a different location to export files to, and be sure that you have access to the directory.", ex.Message);
                        WPFMessageBox.Show(TeltaNexStrings.APP_NAME, msg, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
                        // The first failed file shows a message and stops the export of all
                        // remaining templates; files already written stay on disk.
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (isDifferentCulture)
                {
                    global::Utilities.TeltaNexCulture.PopVenueCulture();
                }
            }
        }

        /// <summary>
        /// Does anything only when directory already exists. It scans every folder beside
        /// CommonAppDataPath, its own included, in VersionComparer order. existingRackFiles is
        /// overwritten on each hit, so the last folder in that order with at least one .rack file
        /// supplies all the copies.
        /// </summary>
        private static void CopyExistingRackTemplates(string directory)
        {
            try
            {
                if (System.IO.Directory.Exists(directory))
                {
                    List<string> InstalledVersions = System.IO.Directory.GetDirectories(System.Windows.Forms.Application.CommonAppDataPath + @"\..\").ToList();
                    InstalledVersions.Sort(new global::Utilities.VersionComparer());

                    string[] existingRackFiles = null;
                    foreach (var version in InstalledVersions)
                    {
                        string previousVersionRackTemplatesDir = Path.Combine(version, TeltaNexStrings.RACK_TEMPLATE_DIRECTORY);
                        if (System.IO.Directory.Exists(previousVersionRackTemplatesDir))
                        {
                            string[] rackFiles = System.IO.Directory.GetFiles(previousVersionRackTemplatesDir, "*.rack");
                            if (rackFiles.Length > 0)
                            {
                                existingRackFiles = rackFiles;
                            }
                        }
                    }

                    if ((existingRackFiles != null) && (existingRackFiles.Length > 0))
                    {
                        System.IO.Directory.CreateDirectory(directory);
                        // Full access is granted on the destination folder before any file is
                        // copied into it.
                        global::Utilities.FileHelper.GrantFullAccess(directory, global::Utilities.FileOrDirectory.Directory);
                        foreach (string rackFile in existingRackFiles)
                        {
                            string dest = System.IO.Path.Combine(directory, Path.GetFileName(rackFile));
                            global::Utilities.FileHelper.CopyFileFromPreviousVersion(rackFile, dest);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged and swallowed, so Import(directory) still imports whatever
                // the folder already holds.
                EventLog.TeltaNexLog.Log(0, EventLog.logType.ERROR, EventLog.logCategory.RUNTIME_ERROR, EventLog.logPriority.HIGH, DateTime.Now, "Copying rack templates failed: ", ex.Message);
            }
        }
        #endregion

        #region ILinQXml

        /// <summary>
        /// Writes every template in collection order as a child element; FromXml reads back only
        /// children named RackTemplate.
        /// </summary>
        public XElement ToXml()
        {
            XElement templateXML = new XElement("RackTemplateManager");
            foreach (var template in Templates)
            {
                templateXML.Add(template.ToXml());
            }
            return templateXML;
        }

        /// <summary>
        /// New names are added. A name already present is left alone when the stored template is
        /// equal. Otherwise the user chooses: Yes replaces the stored template with the file's, and
        /// No keeps the stored one.
        /// </summary>
        public void FromXml(XElement r)
        {
            foreach (XElement xml in r.Elements("RackTemplate"))
            {
                RackTemplate template = new RackTemplate();
                template.FromXml(xml);
                if (!Contains(template.Name))
                {
                    Add(template);
                }
                else if (!template.Equals(Lookup(template.Name)))
                {
                    string msg = string.Format("A Custom Rack named '{0}' exists in the selected .performance file which differs from a Custom Rack of the same name on disk.  Should Performance Manager use the Custom Rack in the selected .performance file?\n\nWarning: selecting 'No' will use the Custom Rack on disk and is not recommended.", template.Name);
                    WPFMessageBoxResult result = WPFMessageBox.Show(TeltaNexStrings.APP_NAME, msg, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                    if (result == WPFMessageBoxResult.Yes)
                    {
                        Replace(template.Name, template);
                    }
                }
            }
        }

        #endregion

        #region IHaveDefaultState

        public void RevertToDefault()
        {
        }

        /// <summary>
        /// Writes the templates referenced by node collections into an element shaped like ToXml's
        /// output, so FromXml can read it back. List.Contains uses Equals, which RackTemplate
        /// overrides to compare content, so two equal templates are written once. Because of the
        /// else-if, a collection contributes its IHaveRackTemplate template only when its
        /// amplifiable template is absent or already saved.
        /// </summary>
        public System.Xml.Linq.XElement SerializeUsedTemplates()
        {
            XElement templateXML = new XElement("RackTemplateManager");

            // all  racktemplates currently used
            List<IRackTemplate> alreadySavedTempaltes = new List<IRackTemplate>();
            foreach (NodeCollection nc in NodeCollectionManager.Instance.GetNodeCollectionList())
            {
                IAmplifiableVenueItemContainer iAmplifiableCast = nc as IAmplifiableVenueItemContainer;
                IHaveRackTemplate iRackTemplateCast = nc as IHaveRackTemplate;

                if (iAmplifiableCast != null && iAmplifiableCast.RackTemplate != null && !alreadySavedTempaltes.Contains(iAmplifiableCast.RackTemplate))
                {
                    alreadySavedTempaltes.Add(iAmplifiableCast.RackTemplate);
                    templateXML.Add(iAmplifiableCast.RackTemplate.ToXml());
                }
                else if (iRackTemplateCast != null && iRackTemplateCast.Template != null && !alreadySavedTempaltes.Contains(iRackTemplateCast.Template))
                {
                    alreadySavedTempaltes.Add(iRackTemplateCast.Template);
                    templateXML.Add(iRackTemplateCast.Template.ToXml());
                }
            }
            return templateXML;
        }
        #endregion

        #region Private Helpers

        private void FireTemplateRemovedEvent(IRackTemplate template)
        {
            // Checks for subscribers first, because invoking a null delegate would throw.
            if (_templateRemoved != null)
            {
                _templateRemoved(template);
            }
        }

        private static bool IsPlainFileName(string fileName)
        {
            // False for null, for empty, or for any name containing a character from
            // Path.GetInvalidFileNameChars, such as a slash.
            return !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
        #endregion
    }
}
