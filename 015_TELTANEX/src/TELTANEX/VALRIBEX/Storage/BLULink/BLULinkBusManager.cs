using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage.BLULink
{
    /// <summary>
    /// The BLU link buses of the venue, reached through Instance. It raises an event when a bus is
    /// added, removed or renamed, and saves the buses with the venue.
    /// </summary>
    public class BLULinkBusManager : IBLULinkBusManager
    {
        private const string MANAGER_XML = "BLULinkBusManager";
        private const string COUNTER_XML = "BusCreationCounter";
        private const string BUS_XML = "Bus";
        private const string BUS_ID_XML = "ID";

        private static BLULinkBusManager _instance;

        public BLULinkBusManager()
        {
            BluLinkBusList = new ObservableCollection<IBLULinkBus>();
        }

        public static BLULinkBusManager Instance
        {
            get { return _instance ?? (_instance = new BLULinkBusManager()); }
        }

        public event BLuLinkBusDelegate BLuLinkBusAdded;
        public event BLuLinkBusDelegate BLuLinkBusRemoved;
        public event BLuLinkBusDelegate BLuLinkBusNameChanged;

        public ObservableCollection<IBLULinkBus> BluLinkBusList { get; private set; }

        public ushort BusCreationCounter { get; set; }

        public IBLULinkBus SelectedBluLinkBus { get; set; }

        /// <summary>
        /// A bus already listed is not added again.
        /// </summary>
        public void AddBluLinkBus(IBLULinkBus newBus)
        {
            if (newBus == null || BluLinkBusList.Contains(newBus))
            {
                return;
            }
            BluLinkBusList.Add(newBus);
            if (BLuLinkBusAdded != null)
            {
                BLuLinkBusAdded(newBus);
            }
        }

        /// <summary>
        /// When the selected bus goes, the first bus left (or none) is selected.
        /// </summary>
        public void RemoveBluLinkBus(IBLULinkBus removeBus)
        {
            if (!BluLinkBusList.Remove(removeBus))
            {
                return;
            }
            if (SelectedBluLinkBus == removeBus)
            {
                SelectedBluLinkBus = BluLinkBusList.FirstOrDefault();
            }
            if (BLuLinkBusRemoved != null)
            {
                BLuLinkBusRemoved(removeBus);
            }
        }

        public void RenameBluLinkBus(IBLULinkBus renamedBus)
        {
            if (BLuLinkBusNameChanged != null)
            {
                BLuLinkBusNameChanged(renamedBus);
            }
        }

        public IBLULinkBus GetBusById(ushort id)
        {
            return BluLinkBusList.FirstOrDefault(b => b.Id == id);
        }

        /// <summary>
        /// A slot that more than one device transmits on keeps the venue from going online.
        /// </summary>
        public bool CanGoOnlineBusState(bool showWarnings)
        {
            var conflicts = new StringBuilder();
            foreach (IBLULinkBus bus in BluLinkBusList)
            {
                foreach (IBLULinkBusSlot slot in bus.BusSlots.Where(s => s.TxDevices != null && s.TxDevices.Count > 1))
                {
                    conflicts.AppendLine(string.Format("{0}, slot {1}", bus.Name, slot.SlotId));
                }
            }
            if (conflicts.Length == 0)
            {
                return true;
            }
            if (showWarnings)
            {
                WPFMessageBox.Show("BLU link", "More than one device transmits on:" + System.Environment.NewLine + conflicts,
                    WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
            }
            return false;
        }

        /// <summary>
        /// Disposes every bus and starts again with none.
        /// </summary>
        public void RevertToDefault()
        {
            foreach (IBLULinkBus bus in BluLinkBusList.ToList())
            {
                bus.Dispose();
            }
            BluLinkBusList.Clear();
            SelectedBluLinkBus = null;
            BusCreationCounter = 0;
        }

        /// <summary>
        /// Writes the creation counter and each bus, under its ID.
        /// </summary>
        public void ToXml(XmlTextWriter w)
        {
            var self = new XElement(MANAGER_XML, new XAttribute(COUNTER_XML, BusCreationCounter));
            foreach (IBLULinkBus bus in BluLinkBusList)
            {
                self.Add(new XElement(BUS_XML, new XAttribute(BUS_ID_XML, bus.Id), bus.ToXml()));
            }
            self.WriteTo(w);
        }

        /// <summary>
        /// Reads what ToXml wrote, from the element the reader is on or one inside it. Each saved
        /// bus is read into the listed bus of its ID; a saved bus with no listed bus is skipped.
        /// </summary>
        public void FromXml(XmlTextReader r)
        {
            XElement root = XElement.Load(r);
            XElement self = root.Name == MANAGER_XML ? root : root.Descendants(MANAGER_XML).FirstOrDefault();
            if (self == null)
            {
                return;
            }
            ushort counter;
            if (ushort.TryParse((string)self.Attribute(COUNTER_XML), out counter))
            {
                BusCreationCounter = counter;
            }
            foreach (XElement busXml in self.Elements(BUS_XML))
            {
                ushort id;
                IBLULinkBus bus = ushort.TryParse((string)busXml.Attribute(BUS_ID_XML), out id) ? GetBusById(id) : null;
                if (bus != null && busXml.HasElements)
                {
                    bus.FromXml(busXml.Elements().First());
                }
            }
        }
    }
}
