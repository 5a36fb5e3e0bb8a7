using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage {
    /// <summary>
    /// Checks the AVB media clock setup before going online; any warning blocks going online unless
    /// the user confirms.
    /// </summary>
    public class AVBGoOnlineValidator : IAVBGoOnlineValidator {

        public bool CanGoOnline(bool showWarnings) {

            //collect a list of avb nodes that are not syncing to a media clock, ie clock masters
            List<IEthernetAVB> avbNodes = NodeCollectionManager.Instance.AvbNodeList;
            // A node counts as a clock master when none of its relevant listener streams has Sync
            // To Media Clock equal to 1, or when it has no listeners but has a configured talker.
            List<IEthernetAVB> masters = new List<IEthernetAVB>();
            foreach (IEthernetAVB avb in avbNodes) {
                // On these nodes every listener stream is checked, configured or not.
                if (avb is ICrownEthernetAVB) {
                    // Its a sync stream node 
                    if (!avb.ListenerStreams.Any(y => IntConversion.ConvertToUInt32(y.MediaClockSyncSV.Value) == 1)) {
                        masters.Add(avb);
                    }
                }
                // Its a node with listener streams
                else if (avb.ListenerStreams.Count > 0) {
                    // Its and endpoint node
                    if (avb.ListenerStreams.First().StreamMode == AvbStreamMode.Endpoint) {
                        // On endpoint nodes only configured listener streams count, so an
                        // unconfigured stream set to sync does not stop the node being a master.
                        if (!avb.ListenerStreams.Any(y => y.IsConfigured && IntConversion.ConvertToUInt32(y.MediaClockSyncSV.Value) == 1)) {
                            masters.Add(avb);
                        }
                    }
                    // Its not and endpoint node
                    else if (!avb.ListenerStreams.Any(y => IntConversion.ConvertToUInt32(y.MediaClockSyncSV.Value) == 1)) {
                        masters.Add(avb);
                    }
                }
                // Its a node with talker streams
                else if (avb.TalkerStreams.Count > 0) {
                    // It has configured talker streams
                    if (avb.TalkerStreams.Any(y => y.IsConfigured)) {
                        masters.Add(avb);
                    }
                }
            }

            //collect a list of avb nodes with more than one listener, all configured and synced to their media clock
            List<IEthernetAVB> bearers = avbNodes.Where(x => x.ListenerStreams.All(y => y.IsConfigured && IntConversion.ConvertToUInt32(y.MediaClockSyncSV.Value) == 1) && x.ListenerStreams.Count > 1).ToList();

            //news up a string for accumulating warnings and give info on any media clock bearers
            string status = "";
            // More than one master means several independent clocks; all but one should sync to a
            // media clock.
            if (masters.Count > 1) {
                status = "Warning - multiple AVB clock masters :\n";
                foreach (IEthernetAVB avb in masters) {
                    Node node = NodeCollectionManager.Instance.GetNodeByKey(avb.NodeKey) as Node;
                    status = status + "\t" + node.FolderPath.ToString() + "\n";
                }
                status = status + "\nA listener on all but one of the above devices should have its Sync To Media Clock property set\n";
            }

            //add warning for bearers count
            if (bearers.Count > 0) {
                status = status + "Warning - These devices are syncing to multiple AVB streams :\n";
                foreach (IEthernetAVB avb in bearers) {
                    Node node = NodeCollectionManager.Instance.GetNodeByKey(avb.NodeKey) as Node;
                    status = status + "\t" + node.FolderPath.ToString() + "\n";
                }
            }

            //add a clock master warning
            if (masters.Count == 0) {
                // No master is reported only when some node has a configured listener, so a design
                // with no AVB traffic gives no warning.
                if (avbNodes.Where(x => x.ListenerStreams.Any(y => y.IsConfigured)).Count() > 0) {
                    status = status + "Warning - There is no obvious AVB clock master in the design.\nDefine a listener with its Sync To Media Clock property set in one of the devices.\n\n";
                }
            }

            //report warnings to the user
            if (status.Length > 0) {
                // Without showWarnings any warning returns false, with no prompt shown.
                if (showWarnings) {
                    status += "\nContinue going online?\n";
                    return new Dialog<Answer>(DialogType.YesNo, "AVB", status, new Answer[] { Answer.Yes, Answer.No }).GivenResponse == Answer.Yes;
                }
                else {
                    return false;
                }
            }
            else {
                return true;
            }
        }
    }
} // TELTANEX.VALRIBEX.Storage
