/*
 * Extends a gridded node collection with a container's panel assignments and its own form id, and
 * saves both to XML and loads them back. Setting AssociatePanels hands that object the
 * ActivePanels list. WriteContentXml saves the panels that AssociatePanels reports as attached.
 * ReadContentXml rebuilds ActivePanels from the same element and restores the container id.
 * Dispose empties the associated panel lists before the base class disposes.
 */
namespace Storage.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;
    using System.Xml.Linq;

    using Foundation;
    using Foundation.Interfaces;
    using ControlPanels;

    using TELTANEX.VALRIBEX.Storage;

    using Utilities;

    public class ContainerPanelModel : GriddedNodeCollection, IContainerPanelModel
    {
        private IAssociatePanels _associatedPanels;
        /// <summary>
        /// Created once in the constructor and never replaced, so the list handed to
        /// SetAttachedPanels is the same one ReadContentXml later clears and refills.
        /// </summary>
        private List<IPanelAssignmentModel> _activePanels;
        private Utilities.FormId _containerPanelId;
        /// <summary>
        /// Protected and not set in this class; IsSorting only exposes it.
        /// </summary>
        protected bool _isSorting = false;
        public ContainerPanelModel(string name, IVenueElementKey key)
            : base(name, key)
        {
            _activePanels = new List<IPanelAssignmentModel>();
        }
        [Browsable(false)]
        public IAssociatePanels AssociatePanels
        {
            get
            {
                return _associatedPanels;
            }
            set
            {
                _associatedPanels = value;
                // Assigning null just drops the reference; a non-null value gets the current
                // ActivePanels list each time it is assigned.
                if (_associatedPanels != null)
                {
                    _associatedPanels.SetAttachedPanels(ActivePanels);
                }
            }
        }
        [Browsable(false)]
        public List<IPanelAssignmentModel> ActivePanels
        {
            get
            {
                return _activePanels;
            }
        }

        [Browsable(false)]
        public FormId ContainerPanelId
        {
            get { return _containerPanelId; }
            set { _containerPanelId = value; }
        }

        [Browsable(false)]
        public bool IsSorting
        {
            get { return _isSorting; }
        }

        public override void WriteContentXml(XElement element)
        {
            base.WriteContentXml(element);
            // Saving reads from AssociatePanels, not ActivePanels, so with no associated panels no
            // panel element is written at all.
            if (AssociatePanels != null)
            {
                var autoPanels = AssociatePanels.GetAttachedPanels();

                var selectedCustomAndMasterPanelsElement = new XElement("SelectedContainerPanels");

                // With zero attached panels the empty SelectedContainerPanels element is not
                // added, which ReadContentXml treats as nothing to load.
                if (autoPanels.Count() > 0)
                {
                    foreach (var cp in autoPanels)
                    {
                        var panelEl = new XElement("ContainerPanels");
                        panelEl.SetAttributeValue("Name", cp.Name);
                        panelEl.SetAttributeValue("PanelType", cp.PanelType);
                        panelEl.SetAttributeValue("Selected", cp.IsSelected);
                        panelEl.SetAttributeValue("PanelFormId", cp.PanelFormId);

                        selectedCustomAndMasterPanelsElement.Add(panelEl);
                    }

                    element.Add(selectedCustomAndMasterPanelsElement);
                }
            }

            if (this.ContainerPanelId != null)
            {
                // The id is saved whether or not its pane is open, so the container's panel keeps
                // its form id after a reload.
                var containerPanelIdElm = new XElement("ContainerPanelId");
                containerPanelIdElm.SetAttributeValue("PanelFormId", this.ContainerPanelId);

                element.Add(containerPanelIdElm);
            }
        }

        public override void ReadContentXml(XElement element, bool ignoreDevices = false)
        {
             base.ReadContentXml(element, ignoreDevices);

            var selectedCustomAndMasterPanelsElement = element.Element("SelectedContainerPanels");
            // A missing or childless element leaves ActivePanels as it was instead of clearing it.
            if (selectedCustomAndMasterPanelsElement != null && selectedCustomAndMasterPanelsElement.HasElements)
            {
                this.ActivePanels.Clear();
                IPanelAssignmentModel panelItem = null;

                foreach (var cpEl in selectedCustomAndMasterPanelsElement.Elements())
                {
                    if (cpEl == null)
                        continue;

                    // Enum.Parse throws if the PanelType text is not a member name, and a missing
                    // PanelType, Name or Selected attribute throws when its Value is read.
                    var type = (PanelType)System.Enum.Parse(typeof(PanelType), cpEl.Attribute("PanelType").Value);

                    var panelName = cpEl.Attribute("Name").Value;

                    var isSelected = false;
                    // TryParse leaves isSelected false for text it cannot parse, so "yes" loads as
                    // unselected.
                    bool.TryParse(cpEl.Attribute("Selected").Value, out isSelected);

                    FormId panelFormId = null;
                    XAttribute panelIdElLattr = cpEl.Attribute("PanelFormId");
                    if (panelIdElLattr != null)
                    {
                        // A missing or invalid PanelFormId still adds the panel, only with a null
                        // form id.
                        if (FormId.IsValid(panelIdElLattr.Value))
                        {
                            panelFormId = FormId.FromString(panelIdElLattr.Value);
                        }
                    }

                    panelItem = new PanelItem(panelName, null, type, isSelected, panelFormId);

                    this.ActivePanels.Add(panelItem);
                }
            }

            
            var containerPanelIdEl = element.Element("ContainerPanelId");
            if (containerPanelIdEl != null)
            {
                XAttribute idElLattr = containerPanelIdEl.Attribute("PanelFormId");
                if (idElLattr != null)
                {
                    // The container id is only overwritten by a valid saved value; otherwise any
                    // id already set is kept.
                    if (Utilities.FormId.IsValid(idElLattr.Value))
                    {
                        this.ContainerPanelId = Utilities.FormId.FromString(idElLattr.Value);
                    }
                }
            }
        }

        public override void Dispose()
        {
            // Only the associated object's three panel lists are cleared here; ActivePanels itself
            // is left as it is.
            if (_associatedPanels != null)
            {
                _associatedPanels.AutoPanels.Clear();
                _associatedPanels.CustomPanels.Clear();
                _associatedPanels.MasterPanels.Clear();
            }
            base.Dispose();
        }
    }
}
