/*
 * A Caliburn.Micro screen that backs the AVB health panel and rebuilds Streams each time it is
 * activated. The list holds the configured HiQnet talkers followed by the third-party talkers,
 * sorted by numeric stream ID. The remaining properties tell the docking host to open the panel
 * floating, place it anywhere, and tie it to no venue element.
 */
using System.Linq;
using Caliburn.Micro;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.AVB
{
    /// <summary>
    /// Lists every configured talker stream of the venue's devices and every third-party stream,
    /// by stream ID, read again each time the panel is shown or refreshed.
    /// </summary>
    public class EthernetAVBHealthPanelViewModel : Screen, IEthernetAVBHealthPanel
    {
        public EthernetAVBHealthPanelViewModel()
        {
            DisplayName = "AVB Health";
            Streams = new BindableCollection<IAVBTalkerStream>();
        }

        public BindableCollection<IAVBTalkerStream> Streams { get; private set; }

        public void RefreshStreams()
        {
            // Clearing first keeps streams from an earlier refresh from lingering in the list.
            Streams.Clear();
            // HiQnet talkers are already one per ID, but the third-party ones are not merged, so
            // an ID can appear twice. OrderBy is stable, so on a tie the HiQnet talker comes
            // first. A malformed ID decodes to 0 and sorts to the top.
            Streams.AddRange(EthernetAVUtilities.GetAllConfiguredHiQNetTalkers().Values.Cast<IAVBTalkerStream>()
                .Concat(NonHiQNetAVBTalkerStreamManager.Instance.NonHiQNetTalkerStreams)
                .OrderBy(s => EthernetAVUtilities.DecodeStreamIDFromString(s.StreamIDWithType)));
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            RefreshStreams();
        }

        public IWindowRemote Remote
        {
            get { return null; }
        }

        public DockManagerSettings DefaultDisplaySettings
        {
            get { return new DockManagerSettings(true, PaneLocation.Floating); }
        }

        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.Anywhere; }
        }

        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }

        public IVenueElementKey AssociatedElementKey
        {
            get { return null; }
        }
    }
}
