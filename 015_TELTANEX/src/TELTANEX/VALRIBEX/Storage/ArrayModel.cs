namespace TELTANEX.VALRIBEX.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Foundation;
    using Foundation.Interfaces;

    using Infragistics.Win;

    using global::Storage.Models;
    /// <summary>
    /// Container class that represents a speaker array
    /// </summary>
    public class ArrayModel : ContainerPanelModel, IArrayModel
    {
        public ArrayModel(string name, IVenueElementKey key = null)
            : base(name, key)
        {
            // A new array starts with one column at index 0, since Add places every new speaker in
            // column 0.
            this.InsertColumn(0);
            this.DefaultColumnHeight = 1;
        }

        public override DeviceContainerType ContainerType
        {
            get { return DeviceContainerType.Array; }
        }
        
        /// <summary>
        /// Add an item to the array. The array processes add logic to place a device in the correct column.
        /// </summary>
        public override void Add(IVenueItem item)
        {
            var sId = item as IBasicDeviceInfo;
            var speakerData = item as IVenueDevice;
            TelnetLog.Assert(sId != null && speakerData != null);
            if (sId == null || speakerData == null)
            {
                return;
            }

            // Deserializing from XML sets position (LocationHint), so don't need to calculate it
            // when reading from the venue XML
            if (KeyPositionIsSet(item.Key))
            {
                base.Add(item);
            }
            else
            {
                // Deserialized model items (from XML) should have knowledge of their own position
                item.LocationHint = new System.Drawing.Point(0, 0);

                if (IsPositionValid(item.LocationHint.X, item.LocationHint.Y))
                {
                    var model = new SpeakerModel(sId.Model);
                    var smaller = new List<SpeakerModel>(StackableSpeakers.GetLighterModels(model));
                    // Only the model of the first node decides whether the grouping pass runs.
                    var similarExists =
                        (AllNodes.Count > 0 && AllNodes[0].Model.Equals(sId.Model))
                            ? true
                            : false;
                    // The new model's own entry is taken out so that speakers equal to it are not
                    // treated as lighter and pushed below.
                    smaller.Remove(model);

                    // Go to the correct column and insert this device. A lighter model will push the others down.
                    var gncSpeakerModels = GNCSpeakerModels[item.LocationHint.X];
                    if (similarExists)
                    {
                        var lastYPos = 0;
                        var found = false;

                        // The new speaker goes directly after the last of a run of the same model;
                        // if that run reaches the end of the column, control falls through to the
                        // general scan.
                        for (var i = 0; i < gncSpeakerModels.Length; i++)
                        {
                            if (gncSpeakerModels[i].Equals(sId.Model))
                            {
                                lastYPos = i;
                                found = true;
                            }
                            else if (found)
                            {
                                PushAllSpeakersDown(item, gncSpeakerModels, lastYPos + 1);
                                base.Add(item);
                                return;
                            }
                        }
                    }

                    for (var i = 0; i < gncSpeakerModels.Length; i++)
                    {
                        // The first empty cell ends the scan; a column with no speakers is resized
                        // to one row before the item takes its slot.
                        if (gncSpeakerModels[i] == null)
                        {
                            item.LocationHint = new System.Drawing.Point(item.LocationHint.X, i);

                            if (CountNonEmptyCellsInColumn(item.LocationHint.X) == 0)
                            {
                                ResizeColumn(item.LocationHint.X, 1);
                            }

                            break;
                        }

                        // Go in the same cell if the speakers are the same speaker group
                        var isSameCollection = StackableSpeakers.AmbiguousOrder(model, gncSpeakerModels[i]);

                        var arrayContainsSub = SpeakerArrayHelpers.GetAllModels(this).Any(o => o.IsSub);

                        // Check if speaker model is smaller than any currently in array. If it is then we need to put that frame before any larger speakers
                        var isSmallerSpeaker = smaller.Contains(gncSpeakerModels[i]);

                        // Check if item being inserted is a sub. Subs always go in the elevated, larger device list.
                        var currentModel = new SpeakerModel(sId.Model);
                        var isSubFrame = (currentModel != null && currentModel.IsSub) ? true : false;

                        // A lighter speaker from a different group takes the row of the first such
                        // existing speaker and pushes it and the rest down one row.
                        if (isSmallerSpeaker && !isSameCollection)
                        {
                            PushAllSpeakersDown(item, gncSpeakerModels, i);
                            break;
                        }
                        else
                        {
                            if (arrayContainsSub)
                            {
                                // A sub is placed right after the last sub in the column. If subs
                                // run to the end of the column, no push happens and the position
                                // stays at row 0.
                                if (isSubFrame)
                                {
                                    var lastYPos = 0;
                                    var found = false;

                                    for (var z = 0; z < gncSpeakerModels.Length; z++)
                                    {
                                        var gncSpeakerModel = gncSpeakerModels[z];

                                        // Reading IsSub on an empty cell would throw, so this
                                        // inner scan depends on the column holding no gaps before
                                        // its last speaker.
                                        if (gncSpeakerModel.IsSub)
                                        {
                                            lastYPos = z;
                                            found = true;
                                        }
                                        else if (found)
                                        {
                                            PushAllSpeakersDown(item, gncSpeakerModels, lastYPos + 1);
                                            break;
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    base.Add(item);
                }
            }
        }

        /// <summary>
        /// Remove an item from the array. The array processes remove logic to remove a device from the correct column.
        /// </summary>
        public override void Remove(IVenueItem item)
        {
            if (item == null)
            {
                return;
            }

            // Remove item from collection
            var columnIndex = -1; var rowIndex = -1; int containerIndex = 0; // Not used here
            if (TryGetItemPosition(item, ref columnIndex, ref rowIndex, ref containerIndex))
            {
                this.Remove(item.Key, columnIndex, rowIndex);

                // Move all items in column so there are no gaps
                var rowCount = GetRowCount(columnIndex);
                // Shifts each speaker below the removed row up by one; with rows 0..4 and row 1
                // removed, rows 2, 3 and 4 move to 1, 2 and 3.
                for (var i = rowIndex + 1; i < rowCount; i++)
                {
                    MoveItem(columnIndex, i, columnIndex, i - 1);
                }

                // Shrink column if needed
                ResizeColumn(columnIndex, rowCount - 1);
            }
        }

        /// <summary>
        /// Only used on 'Cut and Paste' so we don't do any combo checking here.
        /// </summary>
        public override bool CanAdd(IVenueItem item)
        {
            var sId = item as IBasicDeviceInfo;
            // Cut and paste checks for room for a single device in the column of the item's
            // LocationHint.
            if (sId == null || !this.CanAdd(sId.ContainerType, sId.Model, item.LocationHint.X, 1))
            {
                return false;
            }

            return base.CanAdd(item);
        }

        public override void ResizeColumn(int index, int rows)
        {
            // A column never shrinks below one row, so it always has a cell for Add to use.
            if (rows < 1)
            {
                rows = 1;
            }

            base.ResizeColumn(index, rows);
        }

        /// <summary>
        /// Checks whether every speaker already in the container, with the named model added, still
        /// forms a buildable combination.
        /// </summary>
        public bool CanAllowCombination(string deviceName)
        {
            var speakerModels = new List<SpeakerModel>();
            foreach (IBasicDeviceInfo item in this.Collection.OfType<IBasicDeviceInfo>())
            {
                var model = new SpeakerModel(item.Model);
                speakerModels.Add(model);
            }
            var newSpeaker = new SpeakerModel(deviceName);
            speakerModels.Add(newSpeaker);
            var retValue = StackableSpeakers.IsSpeakerCombinationBuildable(speakerModels);
            return retValue;
        }

        /// <summary>
        /// Returns if a new model can be added to this cell
        /// </summary>
        /// <param name="newModel">The model we're hoping to add to the cell</param>
        /// <param name="column">The cell we're hoping to put the models in</param>
        /// <param name="countOfDevicesToAdd">The number of devices we wish to add</param>
        /// <returns></returns>
        public bool CanAdd(DeviceContainerType containerType, string newModel, int column, int countOfDevicesToAdd)
        {
            if (column < 0 || column >= this.ColumnCount)
            {
                return false;
            }

            // Count all frames already added
            var models = GNCSpeakerModels[column];
            var existingNonEmptyCellCount = models.Count(o => o != null);
            var newNonEmptyCellCount = existingNonEmptyCellCount + countOfDevicesToAdd;

            // A column holds no more than 24 speakers; with 20 present, adding 5 gives 25 and is
            // refused.
            if (newNonEmptyCellCount > 24)
            {
                return false;
            }

            // Any model is accepted in a column that has no speakers yet.
            if (existingNonEmptyCellCount == 0)
            {
                return true;
            }

            var newSpeaker = new SpeakerModel(newModel);
            var lighterNewSpeakerModels = StackableSpeakers.GetLighterModels(newSpeaker);

            var onlyLighterCheck = false;
            // Every existing speaker must either count the new model as lighter than itself, or be
            // lighter than the new model. Once one existing speaker is lighter, each speaker after
            // it must be lighter too, otherwise the add is refused.
            foreach (var existingSpeaker in models.AsEnumerable())
            {
                if (onlyLighterCheck || !StackableSpeakers.GetLighterModels(existingSpeaker).Contains(newSpeaker))
                {
                    if (lighterNewSpeakerModels.Contains(existingSpeaker))
                    {
                        onlyLighterCheck = true;
                        continue;
                    }
                    return false;
                }
            }

            return true;
        }
        
        private void PushAllSpeakersDown(IVenueItem item, SpeakerModel[] models, int row)
        {
            item.LocationHint = new System.Drawing.Point(item.LocationHint.X, row);

            // The column grows by one row before the shift, so the bottom speaker has an empty
            // cell to move into.
            ResizeColumn(item.LocationHint.X, (ushort)(models.Length + 1));

            // Moves start at the bottom so that no speaker lands on a cell that is still occupied;
            // rows row..Length-1 each move down by one.
            for (var i = models.Length; i > row; i--)
            {
                MoveItem(item.LocationHint.X, i - 1, item.LocationHint.X, i);
            }
        }
    }
}
