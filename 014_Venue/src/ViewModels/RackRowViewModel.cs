namespace Venue.ViewModels
{
    #region Usings

    using System.Linq;

    using Caliburn.Micro;

    using Foundation;
    using Foundation.Interfaces;

    #endregion

    /// <summary>
    /// This class represents each row in a Rack/Bench.  It knows about the data for rack slots and the height of the row.
    /// </summary>
    public class RackRowViewModel : PropertyChangedBase
    {
        #region Constructor

        /// <summary>
        /// A row is built empty and then filled by Resize, so every slot is created with the same
        /// parent and the same slot count.
        /// </summary>
        public RackRowViewModel(ISupportChildSelection parent, int numberOfSlots)
        {
            Parent = parent;

            Slots = new BindableCollection<RackSlotViewModel>();
            this.Resize(numberOfSlots);
        }

        #endregion

        public BindableCollection<RackSlotViewModel> Slots { get; private set; }

        public ISupportChildSelection Parent { get; private set; }

        /// <summary>
        /// We care about the tallest slot in the row
        /// </summary>
        public double HeightUnits
        {
            get
            {
                // return the max height in slots in the row
                if (this.Slots.Count > 0)
                {
                    // A row is as tall as its tallest slot; with no slots the row reports zero
                    // height.
                    return this.Slots.Max(s => s.HeightUnits);
                }

                return 0;
            }

            set
            {
                // keep all slots the same height and row as this one
                for (int index = 0; index < this.Slots.Count; index++)
                {
                    // Writing the row height pushes the same value into every slot, so all slots
                    // in a row share one height.
                    this.Slots[index].HeightUnits = value;
                }
            }
        }

        /// <summary>
        /// Takes input of new size and re-creates the row and slots for it
        /// </summary>
        /// <param name="numberOfSlots"></param>
        public void Resize(int numberOfSlots)
        {
            // Resize discards the existing slots, and any devices they held, before creating the
            // new ones; a count of zero leaves the row empty.
            this.Slots.Clear();
            for (int index = 0; index < numberOfSlots; index++)
            {
                TelnetLog.Assert(Parent is ICollectionViewModel);
                // Each slot is told the full slot count, because its width is one share of the
                // row, so three slots each take a third.
                this.Slots.Add(new RackSlotViewModel(Parent as ICollectionViewModel, numberOfSlots, this));
            }
        }
    }
}
