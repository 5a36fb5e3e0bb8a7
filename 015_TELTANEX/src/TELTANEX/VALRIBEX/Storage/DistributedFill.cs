/*
 * Groups up to 24 speakers of a single product into a gridded, circuitable distributed-fill
 * collection and builds circuits for them. Add flags the collection as a monitor when a monitor
 * model arrives and places each item at the next row of column zero. It then relies on CanAdd,
 * which enforces the product match and the 24-item limit and skips the base checks while XML is
 * loading. Circuit traversal branches by product: a generic product gets one circuit per row of
 * column zero, labelled with its band types, while other products use the base traversal.
 * CheckForMatchingAmplifier compares a generic speaker's amplifier type against the rack template.
 */
using System;
using System.Drawing;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public class DistributedFill : CircuitableGriddedNodeCollection, IPMCircuitModel
    {
        public const string XmlLabel = "DistributedFill";
        public const string Label = "Distributed Fill";
        public const string MonitorsLabel = "Monitors";

        #region ctor/dtor

        /// <summary>
        /// Sets the layout flags: at creation a distributed fill is not stacked on end, rotated,
        /// side by side or Y-inverted, and it stays non-monitor until Add sees a monitor model.
        /// </summary>
        public DistributedFill(string name, IVenueElementKey key) : base(name, false, key)
        {
            IsDistributedFill = true;
            IsStackedOnEnd = false;
            InvertYAxis = false;
            IsRotatated = false;
            IsSideBySide = false;
            IsMonitor = false;
        }

        private bool _disposed;
        /// <summary>
        /// The _disposed flag makes repeated calls run base.Dispose only once.
        /// </summary>
        public override void Dispose()
        {
            if (!_disposed)
            {
                base.Dispose();
                _disposed = true;
            }
        }

        #endregion

        #region Properties

        public override DeviceContainerType ContainerType
        {
            get { return DeviceContainerType.DistributedFill; }
        }

        /// <summary>
        /// Monitors never rotate. Otherwise rotation depends on the summed count of the three
        /// listed models, so holding two of one model and none of the others gives 2 and returns
        /// true.
        /// </summary>
        public override bool CanRotate
        {
            get
            {
                if (IsMonitor) return false;

                var count = SpeakerCount(SpeakerModels.VTX_F12) + SpeakerCount(SpeakerModels.VTX_F15) + SpeakerCount(SpeakerModels.VTX_F18S);
                return count > 0;
            }
        }

        #endregion

        #region Exposed Methods
        /// <summary>
        /// Both casts must succeed; if venueDevice is null, the ProductInfo access below throws
        /// whatever the assert does.
        /// </summary>
        public override void Add(IVenueItem item)
        {
            var bdi = item as IBasicDeviceInfo;
            var venueDevice = item as IVenueDevice;

            TelnetLog.Assert(bdi != null && venueDevice != null);

            var model = new SpeakerModel(venueDevice.ProductInfo.ProductName);


            // This is set before CanAdd runs, so the monitor flag is raised from the incoming
            // model whether or not the item is accepted.
            if (model.IsMontitor)
                IsMonitor = true;

            ((ISimpleVenueItem)item).LocationHint = new Point(0, Collection.Count);

            // The hint row is the current item count, so the first item gets (0,0) and the second
            // gets (0,1).
            if (CanAdd(item))
                base.Add(item);
        }

        /// <summary>
        /// Rules run in order: the item must be IBasicDeviceInfo, its model must equal ProductName
        /// once that is set, and the count after adding may not pass 24, so 23 held accepts and 24
        /// held refuses. During XML loading the base checks are skipped.
        /// </summary>
        public override bool CanAdd(IVenueItem venueItem)
        {
            var venue = venueItem as IBasicDeviceInfo;

            if (venue == null)
                return false;

            if (!string.IsNullOrEmpty(this.ProductName) && !ProductName.Equals(venue.Model))
                return false;

            if (Count + 1 > 24)
            {
                return false;
            }

            if (NodeCollectionManager.Instance.LoadingXML)
                return true;

            return base.CanAdd(venueItem);
        }
        /// <summary>
        /// The column argument is ignored, and the whole collection is re-circuited.
        /// </summary>
        public override void ReInitializeCircuiting(int column)
        {
            ReInitializeCircuiting();
        }

        /// <summary>
        /// Checks a batch before items exist. The name must match or ProductName must be empty, the
        /// product must be a speaker or generic, and the batch must fit in 24 (20 held plus 5
        /// fails). Sub models are accepted only when IsSideBySide is true, and the constructor sets
        /// it false.
        /// </summary>
        public bool CanAdd(IProductInfo info, int productsToAdd)
        {
            bool result = String.IsNullOrEmpty(this.ProductName) || info.ProductName.Equals(this.ProductName);

            if (!result)
            {
                return false;
            }

            bool speaker = (info.ContainerType == DeviceContainerType.Speaker || info.IsGeneric);

            if (!speaker)
            {
                return false;
            }

            if (this.Count + productsToAdd > 24)
            {
                return false;
            }

            result = SpeakerModel.IsSubModel(info.ProductName);

            if (result && !this.IsSideBySide)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Non-generic products pass at once. GetPMNCMInstance is called before _pmNCM is used to
        /// look up the generic speaker definition. Any exception is logged as a warning and
        /// reported as no match.
        /// </summary>
        public bool CheckForMatchingAmplifier()
        {
            try
            {
                if (!SpeakerArrayHelpers.IsGenericSpeaker(this.ProductName))
                {
                    return true;
                }
                GetPMNCMInstance();

                IGenericSpeaker gs = _pmNCM.GetGenericSpeakerFromProductName(this.ProductName);
                bool result = SpeakerArrayHelpers.DoesAmpliferTypeMatchGenericSpeaker(gs, this.RackTemplate);

                return result;
            }
            catch (Exception ex)
            {
                EventLog.TeltaNexLog.Log(0, 
                    EventLog.logType.WARNING, 
                    EventLog.logCategory.DEBUG, 
                    EventLog.logPriority.HIGH,
                    DateTime.Now, 
                    "DistributedFill.CheckForMatchingAmplifier", 
                    ex.ToString());

                return false;
            }
        }
        /// <summary>
        /// The helper receives _rackTemplate by ref, so it can replace the stored template.
        /// </summary>
        protected override void AssignNewRackTemplate(IRackTemplate newRackTemplate = null)
        {
            CircuitableGriddedNodeCollection speakerCollection = this;
            SpeakerArrayHelpers.AssignRackTemplate(ref _rackTemplate, newRackTemplate, speakerCollection);
        }
        /// <summary>
        /// A null or empty grid yields no circuits. For generic products the circuitGroup delegate
        /// is not invoked at all.
        /// </summary>
        protected override void TraverseCircuitGroups(SpeakerModel[][] speakers, CircuitGroupDelegate circuitGroup)
        {
            if (speakers == null || speakers.Length <= 0) return;

            var productInfo = NodeCollectionManager.Instance.Products[ProductName];
            if (productInfo != null && productInfo.IsGeneric)
            {
                AddGenericSpeakerCircuits(productInfo.DeviceInfo.GenericSpeaker);
            }
            else
            {
                base.TraverseCircuitGroups(speakers, circuitGroup);
            }
        }

        /// <summary>
        /// Each band's type becomes one label, so a two-band speaker gives every circuit two
        /// bandpasses. Each row takes the next free circuit id from Circuits at the moment it is
        /// added.
        /// </summary>
        private void AddGenericSpeakerCircuits(IGenericSpeaker speaker)
        {
            var bandpassLabels = speaker.Bands.Select(band => band.Type.ToString()).ToList();

            var genericSpeakerModel = new SpeakerModel(speaker.Name);
            for (int row = 0; row < GetRowCount(0); row++)
            {
                var circuitId = GetNextAvailableCircuitId(Circuits);
                AddCircuitToPosition(0, row, circuitId, genericSpeakerModel, bandpassLabels);
            }
        }

        #endregion

        protected override void AddUniqueXmlData(System.Xml.Linq.XElement element)
        {
            // set the public class type,
            // this is used at runtime and used by the framework to allow items to be saved to XML without props in subclasses 
            // from being saved.
            element.SetAttributeValue("Type", XmlLabel);

            base.AddUniqueXmlData(element);

        }

    }
}
