/*
 * Backs the Array Templates panel, which docks on the left. On construction it reads the embedded
 * LineArrayTemplates.xml resource and sorts its templates into three LineArrayItem collections:
 * suspended arrays, subwoofer ground stacks and distributed fills. It then subscribes to the event
 * aggregator, and on each FileNewEvent it resets the stack counts of the ground stack and
 * distributed fill items to the default. Suspended array items keep their counts.
 */
using Components;
using Foundation.Events;
using Caliburn.Micro;
using Foundation.Interfaces;
using Foundation;
using Foundation.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System.Xml;
using System.Xml.Linq;
using Controls;
using Infragistics.Windows.DockManager;
using PMComponents.Interfaces;

namespace PMComponents.ViewModels
{
    [UseView("PMComponents.Views.AddArrayTemplatesView",true)]
    class AddArrayTemplatesViewModel : AuxiliaryScreen, IAddArrayTemplatesViewModel, IWindowViewModel, IHandle<FileNewEvent>
    {
        /// <summary>
        /// Stack count that FileNewEvent restores on ground stack and distributed fill items; it
        /// equals the value the LineArrayItem constructor sets.
        /// </summary>
        private const Int32 DEFAULT_STACK_QUANTITY = 2;
        private IEventAggregator _events;
        
        #region Main Constructor

        public AddArrayTemplatesViewModel(ICommonRemoteFactory commonRemoteFactory, IEventAggregator events)
        {
            GuardClause.Confirm("AddArrayTemplatesViewModel", commonRemoteFactory, events);
            
            Remote = commonRemoteFactory.CreateRemote(() => this);
            this.DisplayName = "Array Templates";
            // Templates are loaded before the subscription, so the collections that Handle walks
            // already exist when the first FileNewEvent can arrive.
            LoadLineArrayTemplates();
            _events = events;
            _events.Subscribe(this);
        }

        #endregion
        
        #region Properties

        public ObservableCollection<LineArrayItem> SuspendedArraysItems { get; private set; }

        public ObservableCollection<LineArrayItem> GroundStackItems { get; private set; }

        public ObservableCollection<LineArrayItem> DistributedFillItems { get; private set; }

        #endregion

        #region IWindowViewModel Members

        public IWindowRemote Remote { get; set; }

        public DockManagerSettings DefaultDisplaySettings
        {
            get { return new DockManagerSettings(false, PaneLocation.DockedLeft, true, false, true, false, false, false); }
        }

        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.CenteredAboveDefaultView; }
        }

        #endregion

        #region IKeyedAndErrortracked Members

        /// <summary>
        /// The panel is not tied to any venue element, so no key is returned.
        /// </summary>
        public IVenueElementKey AssociatedElementKey
        {
            get { return null; }
        }

        #endregion

        #region IHaveDockingPrecedence Members

        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// Replaces all three collections with new ones and fills them from the XML. Each
        /// TemplateCategory's Name attribute chooses the target collection, and its ElementName
        /// attribute names the child elements that are parsed into items.
        /// </summary>
        private void LoadLineArrayTemplates()
        {
            SuspendedArraysItems = new ObservableCollection<LineArrayItem>();
            GroundStackItems = new ObservableCollection<LineArrayItem>();
            DistributedFillItems = new ObservableCollection<LineArrayItem>();

            Stream stream = GetEmbeddedFile(GetType().Assembly, "PMComponents.Resources.LineArrayTemplates.xml");
            TelnetLog.Assert(stream != null);
            
            // A null XmlResolver stops the reader from fetching external DTDs or entities that the
            // resource might reference.
            XmlReader reader = new XmlTextReader(stream) { XmlResolver = null };

            XElement root = XElement.Load(reader);
            // XElement.Load has already read the whole document into memory, so the stream can be
            // closed before the tree is walked.
            stream.Close();

            TelnetLog.Assert(root.Name == "LineArrayTemplates");
            // Descendants matches TemplateCategory elements at any depth, not only direct children
            // of the root.
            IEnumerable<XElement> categories = root.Descendants("TemplateCategory");

            foreach (XElement cat in categories)
            {
                ObservableCollection<LineArrayItem> list = null;
                // A category without a Name attribute throws a NullReferenceException here, and an
                // unrecognised name triggers the assertion.
                switch (cat.Attribute("Name").Value)
                {
                    case "Suspended Arrays":
                        list = SuspendedArraysItems;
                        break;
                    case "Subwoofer Ground Stacks":
                        list = GroundStackItems;
                        break;
                    case "Distributed Fills":
                        list = DistributedFillItems;
                        break;
                    default:
                        TelnetLog.Assert(false, "Error looking up category");
                        break;
                }
                string elementName = cat.Attribute("ElementName").Value;
                // If ElementName is, for example, Template, every Template element below the
                // category becomes an item, added in document order.
                var templates = cat.Descendants(elementName);
                foreach (XElement tmpl in templates)
                {
                    LineArrayItem item = new LineArrayItem();
                    item.ParseXml(tmpl);
                    list.Add(item);
                }
            }
        }
        

        /// <summary>
        /// GetManifestResourceStream returns null for an unknown resource name. That case becomes
        /// an exception, and the catch rethrows every failure with the file name in front, for
        /// example "PMComponents.Resources.LineArrayTemplates.xml: Could not locate embedded
        /// resource ...".
        /// </summary>
        private static Stream GetEmbeddedFile(System.Reflection.Assembly asm, string fileName)
        {
            try
            {
                Stream stream = asm.GetManifestResourceStream(fileName);
                if (null == stream)
                    throw new Exception("Could not locate embedded resource '" + fileName +
                                      "' in assembly '" + asm.FullName + "'");
                return stream;
            }
            catch (Exception err)
            {
                throw new Exception(fileName + ": " +err.Message);
            }
        }

        public void Handle(FileNewEvent message)
        {
            // StackCount raises change notification only for items whose count actually differs
            // from two.
            this.GroundStackItems.ForEach(array => { array.StackCount = DEFAULT_STACK_QUANTITY; });
            this.DistributedFillItems.ForEach(array => { array.StackCount = DEFAULT_STACK_QUANTITY; });
        }
    }
}
