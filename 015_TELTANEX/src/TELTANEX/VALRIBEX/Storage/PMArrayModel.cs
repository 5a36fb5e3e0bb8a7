namespace TELTANEX.VALRIBEX.Storage
{
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage.Interfaces;
    using System.Collections.Generic;
    using System.Linq;
    using Utilities;

    /// <summary>
    /// A model for PM housed speakers.
    /// </summary>
    public class PMArrayModel : StackableSpeakerContainer
    {
        /// <summary>
        /// Indicates if this object has been disposed.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="name">The container name.</param>
        /// <param name="key">The key of the container.</param>
        /// <param name="invertYAxis">Determines if the y axis inverts to ground stack.</param>
        /// <param name="isStackedOnEnd">determines if the speakers are stacked backwards</param>
        public PMArrayModel(string name, IVenueElementKey key = null, bool invertYAxis = true, bool isStackedOnEnd = false)
            : base(name, key, invertYAxis, isStackedOnEnd)
        {
            // Always starts framed. UpdateIsUsingArrayFrame resets this on the first add or
            // remove.
            this.IsUsingArrayFrame = true;

            // The name is tested for "C", then "R", then "L". The first match wins, so a name
            // holding both "C" and "L" is taken as Center.
            if (name.Contains("C"))
            {
                this.AssociatedRackOrientation = HouseOrientation.Center;
            }
            else if (name.Contains("R"))
            {
                this.AssociatedRackOrientation = HouseOrientation.Right;
            }
            else if (name.Contains("L"))
            {
                this.AssociatedRackOrientation = HouseOrientation.Left;
            }
            else
            {
                this.AssociatedRackOrientation = HouseOrientation.None;
            }
        }
        #region Dispose Pattern

        public override void Dispose()
        {
            if (_disposed)
                return;

            base.Dispose();
            _disposed = true;
        }

        #endregion

        /// <summary>
        /// Gets the device container type for this object.
        /// </summary>
        public override DeviceContainerType ContainerType
        {
            get { return DeviceContainerType.PMArray; }
        }

        /// <summary>
        /// A model of this type specific value of xml label.
        /// </summary>
        public string XmlLabel { get { return StackableSpeakerContainer.XML_LABEL; } }

        public bool IsLACCompatible { get { return SpeakerArrayHelpers.AllLACCompatible(this); } }

        /// <summary>
        /// Updates if the array is using the frame.
        /// </summary>
        private void UpdateIsUsingArrayFrame()
        {
            // On-end stacks never use a frame and suspended arrays always do. A ground stack drops
            // the frame as soon as any device with product info asks to suppress it.
            if (this.IsStackedOnEnd)
            {
                this.IsUsingArrayFrame = false;
            }
            else if (!this.InvertYAxis)
            {
                this.IsUsingArrayFrame = true;
            }
            else
            {
                this.IsUsingArrayFrame = !this.AllVenueDevices.Any(
                    device => device.ProductInfo != null && 
                              device.ProductInfo.DeviceInfo != null &&
                              device.ProductInfo.DeviceInfo.SuppressArrayFrame);
            }
        }

        protected override void AssignNewRackTemplate(Interfaces.IRackTemplate newRackTemplate = null)
        {
            CircuitableGriddedNodeCollection circuit = this;
            SpeakerArrayHelpers.AssignRackTemplate(ref _rackTemplate, newRackTemplate, circuit);
        }

        public override void Add(IVenueItem n)
        {
            base.Add(n);

            UpdateIsUsingArrayFrame();
        }

        public override void Remove(IVenueItem item)
        {
            if (item == null)
            {
                return;
            }

            base.Remove(item);
            UpdateIsUsingArrayFrame();
        }

        /// <summary>
        /// Resize the specified column to contain the specified number of rows.
        /// </summary>
        /// <param name="index">The column to resize to contain the specified number of rows</param>
        /// <param name="rows">The number of rows to allow in the specified column</param>
        /// <remarks>Never allow a speaker to be resized to 0</remarks>
        public override void ResizeColumn(int index, int rows)
        {
            if(rows < 1)
            {
                rows = 1;
            }
            base.ResizeColumn(index, rows);
        }

        protected override void AddUniqueXmlData(System.Xml.Linq.XElement element)
        {
            element.SetAttributeValue("Type", XmlLabel);
            element.SetAttributeValue("IsStackedOnEnd", this.IsStackedOnEnd.ToString());
            element.SetAttributeValue("IsUsingArrayFrame", this.IsUsingArrayFrame.ToString());
            base.AddUniqueXmlData(element);
        }

        public override void FromXml(System.Xml.Linq.XElement element)
        {
            // Only IsUsingArrayFrame is read again here. The base class has already read
            // IsStackedOnEnd.
            base.FromXml(element);

            System.Xml.Linq.XAttribute attr = element.Attribute("IsUsingArrayFrame");
            if (attr != null)
            {
                IsUsingArrayFrame = System.Convert.ToBoolean(attr.Value);
            }
        }
    }
}
