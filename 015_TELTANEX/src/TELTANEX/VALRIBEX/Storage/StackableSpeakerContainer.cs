namespace TELTANEX.VALRIBEX.Storage
{
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using global::Utilities;

    /// <summary>
    /// Holds speakers in columns of rows for a suspended array, a ground stack or an on-end ground
    /// stack. InvertYAxis selects the ground-stack reading of the rows, and IsStackedOnEnd limits
    /// the column to subs.
    /// </summary>
    public class StackableSpeakerContainer : CircuitableGriddedNodeCollection, ISpeakerArray, global::Storage.Interfaces.IPMCircuitModel
    {
        public const string XML_LABEL = "StackableSpeakerContainer";

        /// <summary>
        /// Set on a container made to hold a device found with venue data naming it.
        /// </summary>
        public bool NeedsAutoDelete { get; set; }
        public const string ArrayLabel = "Suspended Array";
        public const string GroundstackLabel = "Ground Stack";
        public const string GroundstackOnEndLabel = "Ground Stack On-End";
        public const int DefaultAmplificationOrder = -1;
        private bool _disposed = false;
        private NodesRearrangedHandler NodesRearrangedEvent;

        /// <summary>
        /// The parameterless form always builds a framed ground stack. The constructor it chains to
        /// has already set the first three values, so only IsUsingArrayFrame differs from that
        /// path.
        /// </summary>
        public StackableSpeakerContainer()
            : this(EnumHelpers.GetDescription(SpeakerContainers.GroundStack), null)
        {
            this.SuggestedOffsetFrom = OffsetOrientation.BOTTOM;
            this.SuggestedRackRegion = new System.Windows.Size(700, 1800);
            this.DefaultColumnHeight = 1;
            this.IsUsingArrayFrame = true;
        }

        public StackableSpeakerContainer(string name, Foundation.Interfaces.IVenueElementKey key = null, bool invertYAxis = true, bool isStackedOnEnd = false)
            : base(name, invertYAxis, key)
        {
            this.SuggestedOffsetFrom = OffsetOrientation.BOTTOM;
            this.SuggestedRackRegion = new System.Windows.Size(700, 1800);
            this.DefaultColumnHeight = 1;
            this.IsStackedOnEnd = isStackedOnEnd;
            // An on-end stack starts without the array frame, and every other layout starts with
            // it.
            this.IsUsingArrayFrame = !isStackedOnEnd;
        }

        public override void Dispose()
        {
            if (_disposed)
                return;

            base.Dispose();
            _disposed = true;
        }

        /// <summary>
        /// Gets the deviceContainerType of object.
        /// </summary>
        public override DeviceContainerType ContainerType
        {
            get { return DeviceContainerType.StackableSpeakerContainer; }
        }

        /// <summary>
        /// Only the X of LocationHint is checked here, because Add picks the row inside that column
        /// itself. A single device is counted, and an item already held is refused.
        /// </summary>
        public override bool CanAdd(IVenueItem venueItem)
        {
            var deviceInfo = venueItem as IBasicDeviceInfo;
            if (deviceInfo == null)
                return false;

            // Make sure that the x coordinate of the LocationHint in the deviceInfo is used, because the y coordinate can change and it's not
            // a problem if the speaker goes in any slot of the same column, as long as the slot set in Location hint is a free slot.
            if (!CanAdd(deviceInfo.ContainerType, deviceInfo.Model, venueItem.LocationHint.X, 1))
                return false;

            if (this.Contains(venueItem))
                return false;

            return base.CanAdd(venueItem);
        }

        /// <summary>
        /// Rules run cheapest first: the container type and column range, then the on-end sub rule,
        /// V20 mixing, the count limit, bad preset mixes, and last the weight order of the column.
        /// An empty column passes once the count and preset checks pass.
        /// </summary>
        public bool CanAdd(DeviceContainerType containerType, string newModelName, int column, int countOfDevicesToAdd)
        {
            if (containerType != DeviceContainerType.PMArray || column < 0 || column >= ColumnCount)
            {
                return false;
            }

            var newModel = new SpeakerModel(newModelName);
            var speakers = this.GNCSpeakerModels[column];
            if (IsStackedOnEnd)
            {
                if (!newModel.IsSub || newModel.Model == Model.VTX_F18S)
                {
                    return false;
                }
            }

            // Empty slots are null, so only the filled cells count toward the maximum. For
            // example, 3 speakers plus 2 new ones gives 5, which is compared to MaxSpeakers.
            var speakerCount = speakers.Count(s => s != null);
            var newSpeakerCount = speakerCount + countOfDevicesToAdd;

            // There is an odd behavior in the older V20 series, so make special checks.
            if(!CheckForValidV20Rules(speakers, newModel.Model, countOfDevicesToAdd))
            {
                return false;
            }

            // The maximum count depends on the kind of stack. A non-inverted container is treated
            // as a suspended array whatever IsStackedOnEnd says.
            SpeakerContainers containerOfSpeaker = SpeakerContainers.StackableSpeakerContainer;
            if (InvertYAxis)
            {
                containerOfSpeaker = IsStackedOnEnd ?
                    SpeakerContainers.StackableEndStackedSpeakerContainer :
                    SpeakerContainers.GroundStack;
            }

            // The CSX x35 models may not be placed onto a ground stack.
            if (SpeakerContainers.GroundStack == containerOfSpeaker)
            {
                if(newModel.Model == Model.CSX_F35_64 
                    || newModel.Model == Model.CSX_F35_95)
                {
                    return false;
                }
            }

            var speakerMax = newModel.MaxSpeakers(containerOfSpeaker);
            if (newSpeakerCount > speakerMax)
            {
                return false;
            }

            if (IsBadPresetSpeakerCombination(newModel))
            {
                return false;
            }

            if (0 == speakerCount)
            {
                return true; // Nothing to verify
            }

            var newSpeakerLighterThan = StackableSpeakers.GetLighterModels(newModel);

            // Rows are walked from the top of the physical stack, which is reversed for a ground
            // stack. The first loop passes speakers that the new model may sit below, and breaks
            // at the first one the new model is heavier than. From there every later speaker must
            // be lighter than the new model, so one model can never end up out of order twice.
            IEnumerator<SpeakerModel> enumerator;
            if (!InvertYAxis)
            {
                enumerator = speakers.AsEnumerable().GetEnumerator();
            }
            else
            {
                enumerator = speakers.AsEnumerable().Reverse().GetEnumerator();
            }

            while (enumerator.MoveNext())
            {
                if (!StackableSpeakers.GetLighterModels(enumerator.Current).Contains(newModel))
                {
                    if (newSpeakerLighterThan.Contains(enumerator.Current))
                    {
                        break;
                    }

                    // This speaker is neither heavier-allowed nor lighter than the new model, so
                    // no position in the column fits it.
                    return false;
                }
            }

            while (enumerator.MoveNext())
            {
                if (!newSpeakerLighterThan.Contains(enumerator.Current))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Because of some limitations in some older speaker models, we need to make some
        /// special checks here.
        /// </summary>
        private bool CheckForValidV20Rules(SpeakerModel[] speakers, Model newSpeaker, int countOfDevicesToAdd)
        {
            // First, fill out the rules and their conditions.
            var model = Model.VTX_V20;
            var v25s = new List<Model> { Model.VTX_V25, Model.VTX_V25_CS,
                Model.VTX_V25_II, Model.VTX_V25_II_CS};

            var newSpeakerIsV20 = newSpeaker == Model.VTX_V20;
            bool isValid = v25s.Contains(newSpeaker) || newSpeakerIsV20;
            if (speakers.All(s => s == null) || !isValid)
            {
                return true; // Nothing to verify
            }

            // Empty slots are null, so only the filled slots are read when counting the V20s in
            // the column.
            var numV20s = speakers.Count(s => s != null && s.Model == model);

            // We really only need to test if we are placing a V25 series or V20s in a array for the above
            // conditions. If we are adding a V25 in or V20, in what we know is a V25 only or V20 only, we
            // shouldn't need to really care because the adding events haven't happened yet.
            if (InvertYAxis)
            {
                var anyV25s = speakers.ToList().Any(s => s != null && v25s.Contains(s.Model));
                // Rule #1.
                if (newSpeakerIsV20)
                {
                    if (anyV25s)
                    {
                        return false;
                    }
                }

                // Rule #2.
                if (numV20s > 0 && v25s.Contains(newSpeaker))
                {
                    return false;
                }

                return true;
            }

            var v25IIs = new List<Model> { Model.VTX_V25_II, Model.VTX_V25_II_CS };

            // Rule #3
            if (newSpeaker != Model.VTX_V20 && v25IIs.Contains(newSpeaker))
            {
                // A V25 II being added only needs the V20s already present to be 6 or fewer.
                return numV20s <= 6;
            }
            else
            {
                var anyV25IIs = speakers.Any(s => s != null && v25IIs.Contains(s.Model));
                if (!anyV25IIs)
                {
                    return true;
                }
            }

            // Adding V20s next to V25 IIs: the V20s already there plus the new ones must stay at
            // or under 6. For example, 5 present plus 2 new gives 7, which is refused.
            return (numV20s + countOfDevicesToAdd) <= 6;
        }

        /// <summary>
        /// Get a SpeakerModel from each node and check that it's known that the collection of model is invalid
        /// </summary>
        /// <returns>True if the combination of created models is known to be bad for presets</returns>
        private bool IsBadPresetSpeakerCombination(SpeakerModel newSpeaker)
        {
            // The candidate is added to the list of existing models, so the preset check sees the
            // mix as it would be after the add.
            IList<SpeakerModel> models = SpeakerArrayHelpers.GetAllModels((GriddedNodeCollection)this);
            models.Add(newSpeaker);

            return StackableSpeakers.IsBadCombinationForPresets(models);
        }

        /// <summary>
        /// Devices without a saved key position go into the column given by LocationHint.X, or
        /// column 0 when that is out of range. The row is then chosen from weight order: the new
        /// device goes into the first empty row, or existing speakers are pushed down to open a
        /// row. On suspended arrays, a push-down raises NodesRearranged with the new order of keys.
        /// </summary>
        public override void Add(IVenueItem n)
        {
            IBasicDeviceInfo deviceInfo = n as IBasicDeviceInfo;
            IVenueDevice venueDevice = n as IVenueDevice;
            if (null == deviceInfo || null == venueDevice)
            {
                Foundation.TelnetLog.Fail();
                return;
            }

            // Specific location is provided by deserialization process
            if (KeyPositionIsSet(n.Key))
            {
                base.Add(n);
                return;
            }

            // Ensure that the device is added in a legal position
            if (n.LocationHint.X >= 0 && n.LocationHint.X < this.GNCSpeakerModels.Length)
            {
                n.LocationHint = new System.Drawing.Point(n.LocationHint.X, 0);
            }
            else
            {
                n.LocationHint = new System.Drawing.Point(0, 0);
            }

            if (!IsPositionValid(n.LocationHint.X, n.LocationHint.Y))
            {
                n.LocationHint = new System.Drawing.Point(0, 0);
            }

            var deviceToAdd = new SpeakerModel(deviceInfo.Model);

            // Determine where in the column to stick the speaker
            var lighterModels = new List<SpeakerModel>(StackableSpeakers.GetLighterModels(deviceToAdd));
            // The model itself is taken out of its own list, so a speaker of the same model never
            // pushes down another of that model.
            lighterModels.Remove(deviceToAdd); // only lighter models besides itself.

            var models = this.GNCSpeakerModels[n.LocationHint.X];
            bool hasBeenPushedDown = false;

            for(int i = 0 ; i < models.Length; i++)
            {
                var sub = models[i] == null ? null : models[i] as SpeakerModel;
                if(null == sub)
                {
                    // If the column is empty, then place the unit there!
                    n.LocationHint = new System.Drawing.Point(n.LocationHint.X, i);

                    // In case the column was empty...
                    if (0 == CountNonEmptyCellsInColumn(n.LocationHint.X))
                    {
                        // Have to resize such that deviceToAdd fits into the rack properly
                        ResizeColumn(n.LocationHint.X, 1);
                    }

                    break;
                }

                bool isTopSection = StackableSpeakers.AmbiguousOrder(deviceToAdd, sub);
                bool endStacks = this.InvertYAxis;
                bool arrayContainsSub = SpeakerArrayHelpers.GetAllModels((GriddedNodeCollection)this).Any(o => o.IsSub);
                // pushDown flips with the axis. A suspended array inserts above the first lighter
                // speaker, and a ground stack inserts above the first one that is not lighter.
                bool pushDown = (lighterModels.Contains(sub) && !this.InvertYAxis) ||
                    (!lighterModels.Contains(sub) && this.InvertYAxis);
                var newDevice = new SpeakerModel(deviceInfo.Model);
                bool isSubwoofer = newDevice.IsSub;

                // Sandwich in the rear subs BEFORE the sub.
                // If the current unit is a sub and the new unit is not
                if (isTopSection && endStacks && !isSubwoofer || pushDown && !isTopSection)
                {
                    PushAllSpeakersDown(n, models, i);
                    hasBeenPushedDown = true;
                    break;
                }

                /**
                 *  Sandwich in subs BEFORE non-sub contained within the array
                 *  because ground stack is going to fall apart for this circumstance
                 * */
                if (!endStacks)
                {
                    if (arrayContainsSub)
                    {
                        if (isSubwoofer)
                        {
                            int lastSubRow = 0, i2;
                            bool hasBefore = false;
                            for (i2 = 0; i2 < models.Length; i2++)
                            {
                                // Reading m.IsSub without a null check relies on the filled rows
                                // coming before any empty ones in the column.
                                SpeakerModel m = models[i2];
                                if (m.IsSub)
                                {
                                    lastSubRow = i2;
                                    hasBefore = true;
                                    continue;
                                }

                                if (hasBefore)
                                {
                                    PushAllSpeakersDown(n, models, lastSubRow + 1);
                                    hasBeenPushedDown = true;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }

            base.Add(n);

            if(this.InvertYAxis || !hasBeenPushedDown || n is PassiveDevice)
            {
                return;
            }

            // Only column 0 is filled in; the other entries of the array are left null for the
            // handlers.
            var keys = new IVenueElementKey[this.ColumnCount][];
            keys[0] = new IVenueElementKey[this.GetRowCount(0)];
            // Rearrange the array hardware to match the newly re-arranged devices
            for (int i = 0; i < this.GetRowCount(0); i++)
            {
                keys[0][i] = this.GetKeyAtPosition(0, i);
            }

            this.NotifyNodesRearranged(keys);
        }

        #region NodesRearranged event handling

        /// <summary>
        /// The add and remove accessors use a compare-exchange loop so that handlers can subscribe
        /// and unsubscribe from several threads without losing one another.
        /// </summary>
        public delegate void NodesRearrangedHandler(IVenueElementKey[][] rearrangedDevices);
        public event NodesRearrangedHandler NodesRearranged
        {
            add
            {
                NodesRearrangedHandler prevHandler;
                NodesRearrangedHandler currHandler = NodesRearrangedEvent;
                do
                {
                    prevHandler = currHandler;
                    NodesRearrangedHandler newHandler = (NodesRearrangedHandler)System.Delegate.Combine(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange(ref NodesRearrangedEvent, newHandler, prevHandler);
                }
                while ((object)currHandler != (object)prevHandler);
            }
            remove
            {
                NodesRearrangedHandler prevHandler;
                NodesRearrangedHandler currHandler = NodesRearrangedEvent;
                do
                {
                    prevHandler = currHandler;
                    NodesRearrangedHandler newHandler = (NodesRearrangedHandler)System.Delegate.Remove(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange(ref NodesRearrangedEvent, newHandler, prevHandler);
                }
                while ((object)currHandler != (object)prevHandler);
            }
        }

        public void NotifyNodesRearranged(IVenueElementKey[][] devices)
        {
            var handler = this.NodesRearrangedEvent;

            if (handler != null)
            {
                handler(devices);
            }
        }
        #endregion // NodesRearranged event handling

        /// <summary>
        /// The column grows by one row first, then items shift from the bottom up. Working in that
        /// order means no item overwrites the next before it has moved. For example, with 3 rows
        /// and row 1, the moves are 2→3 and then 1→2, which frees row 1.
        /// </summary>
        private void PushAllSpeakersDown(IVenueItem n, SpeakerModel[] models, int row)
        {
            n.LocationHint = new System.Drawing.Point(n.LocationHint.X, row);
            // Resize the speakerModels of a column to fit models at the end of the foreach loop
            this.ResizeColumn(n.LocationHint.X, (ushort)(models.Length + 1)); // make room for new model.

            for (int j = models.Length; j > row; j--) // It was up to the previous device to find the right size
            {
                this.MoveItem(n.LocationHint.X, j - 1, n.LocationHint.X, j);
            }
        }

        /// <summary>
        /// Remove (detach) the specified item from this logical group.
        /// </summary>
        /// <remarks>This will accommodate for remaining items in the column.</remarks>
        public override void Remove(IVenueItem item)
        {
            if (item == null)
                return;

            int column = -1;
            int row = -1;
            int depth = 0;

            if (this.TryGetItemPosition(item, ref column, ref row, ref depth))
            {
                this.Remove(item.Key, column, row);

                int rowCount = this.GetRowCount(column);

                for (int r = row + 1; r < rowCount; r++)
                {
                    this.MoveItem(column, r, column, r - 1);
                }

                this.ResizeColumn(column, rowCount - 1);
                // The rear-firing reference to the removed item is cleared as well, so none is
                // left pointing to it.
                this.RemoveRearFiringItem(item); // we need to clear m_RearFiringDevice
            }
        }

        /// <summary>
        /// Resize the specified column to contain the specified number of rows.
        /// </summary>
        /// <param name="index">The column to resize to contain the specified number of rows</param>
        /// <param name="rows">The number of rows to allow in the specified column</param>
        /// <remarks>Never allow a speaker to be resized to 0</remarks>
        public override void ResizeColumn(int index, int rows)
        {
            if (rows < 1)
            {
                rows = 1;
            }

            base.ResizeColumn(index, rows);
        }

        #region ICircuitableCollection Implementation

        protected override ushort GetNewColumnHeight()
        {
            return 1;
        }

        #endregion //ICircuitableCollection Implementation

        protected override void AddUniqueXmlData(System.Xml.Linq.XElement element)
        {
            element.SetAttributeValue("Type", XML_LABEL);
            element.SetAttributeValue("IsStackedOnEnd", this.IsStackedOnEnd.ToString());
            element.SetAttributeValue("IsUsingArrayFrame", this.IsUsingArrayFrame.ToString());

            base.AddUniqueXmlData(element);
        }

        public override void FromXml(System.Xml.Linq.XElement element)
        {
            base.FromXml(element);

            // Each attribute is optional, and a missing one keeps the value set by the
            // constructor.
            XAttribute attr = element.Attribute("IsStackedOnEnd");
            if (attr != null)
            {
                IsStackedOnEnd = Convert.ToBoolean(attr.Value);
            }

            attr = element.Attribute("IsUsingArrayFrame");
            if (attr != null)
            {
                IsUsingArrayFrame = Convert.ToBoolean(attr.Value);
            }
        }
    }
}
