namespace TELTANEX.VALRIBEX.Storage
{
    using System;
    using Foundation;
    using Foundation.Interfaces;
    using global::Storage.Models;

    /// <summary>
    /// A rack in the venue: a gridded container with a venue-unique ID, the product name it was
    /// made for, and (for virtual racks) the container GUID its key is made from.
    /// </summary>
    public class Rack : ContainerPanelModel, Interfaces.INodeCollectionId
    {
        protected string _productName;
        private Guid _containerGuid;

        public Rack(string name, IVenueElementKey key = null)
            : base(name, key)
        {
        }

        public ushort ID { get; set; }

        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }

        /// <summary>
        /// Setting it also makes the rack's key from the GUID, as a saved rack's key is read.
        /// </summary>
        public Guid ContainerGuid
        {
            get { return _containerGuid; }
            set
            {
                _containerGuid = value;
                _key = KeyFactory.MakeKeyFromString(value.ToString(), VenueElementKeyType.VenueDataKey);
            }
        }

        /// <summary>
        /// Gives the column the number of rows, adding columns up to it first.
        /// </summary>
        public void SetNumSpaces(int column, int rows)
        {
            while (ColumnCount <= column)
            {
                InsertColumn(ColumnCount);
            }
            ResizeColumn(column, rows);
        }

        /// <summary>
        /// Saves the rack's number, kind and (for a virtual rack) its container GUID.
        /// </summary>
        protected override void AddUniqueXmlData(System.Xml.Linq.XElement element)
        {
            base.AddUniqueXmlData(element);
            element.SetAttributeValue("ID", ID);
            element.SetAttributeValue("ContainerType", ContainerType);
            element.SetAttributeValue("ContainerGuid", _containerGuid == Guid.Empty ? string.Empty : _containerGuid.ToString());
        }

        /// <summary>
        /// A plain rack keeps no circuits; circuit-keeping racks rebuild theirs here.
        /// </summary>
        public virtual void ReInitializeCircuiting()
        {
        }
    }
}
