/*
 * Records a master channel panel's node-and-channel layout before and after an edit, and replays
 * either one. Callers take SnapshotBefore, make the change, take SnapshotAfter, and may check
 * HasChanged before keeping the command. Execute restores the after snapshot and Unexecute the
 * before snapshot. Each restore rebuilds the panel's nodes from the stored addresses and channel
 * lists, then relaunches the panel by name.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;

namespace ControlPanels
{
    public class UndoMasterPanelChannels : ICommand
    {
        private string _panelName;
        private List<NodeChannelData> _beforeState;
        private List<NodeChannelData> _afterState;

        /// <summary>
        /// Holds one panel node's address and the channels it held, in order.
        /// </summary>
        private class NodeChannelData : System.IEquatable<NodeChannelData>
        {
            public ushort nodeAddr;
            public List<Channel> channels;

            public NodeChannelData(ushort addr)
            {
                nodeAddr = addr;
                channels = new List<Channel>();
            }

            /// <summary>
            /// Two entries match when their addresses are equal and their channel lists have the
            /// same length with an equal Number at every position. Order matters, so channels 1,2
            /// and 2,1 differ.
            /// </summary>
            public bool Equals(NodeChannelData other)
            {
                if (nodeAddr.Equals(other.nodeAddr) && AreChanelsEqual(other.channels))
                {
                    return true;
                }
                
                return false;
            }

            private bool AreChanelsEqual(List<Channel> newChannels)
            {
                if (channels.Count != newChannels.Count)
                {
                    return false;
                }

                for (int i = 0; i < channels.Count; ++i)
                {
                    if (! channels[i].Number.Equals(newChannels[i].Number))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public UndoMasterPanelChannels(string panelName)
        {
            this._panelName = panelName;
        }

        public void SnapshotBefore()
        {
            _beforeState = Snapshot();
        }

        public void SnapshotAfter()
        {
            _afterState = Snapshot();
        }

        /// <summary>
        /// Only PanelNodeChannel nodes are recorded and other node kinds are skipped. A missing or
        /// non-channel panel yields an empty list. Channels are copied into a new list, so later
        /// changes to the node's own list leave the snapshot as it was.
        /// </summary>
        private List<NodeChannelData> Snapshot()
        {
            var snapshotList = new List<NodeChannelData>();

            var masterPanel = MasterPanelPresenter.Instance.GetPanel(_panelName) as MasterChannelPanelItem;
            if (masterPanel != null)
            {
                foreach (var nodeBase in masterPanel.Nodes)
                {
                    var psn = nodeBase as PanelNodeChannel;
                    if (psn != null)
                    {
                        var nodeData = new NodeChannelData(psn.Address);
                        snapshotList.Add(nodeData);
                        foreach (var channel in psn.Channels)
                        {
                            nodeData.channels.Add(channel);
                        }
                    }
                }
            }
            return snapshotList;
        }

        /// <summary>
        /// Needs both snapshots to have been taken. The comparison is positional, so nodes 3 then 5
        /// before and 5 then 3 after count as a change.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                if (_beforeState.Count != _afterState.Count)
                {
                    return true;
                }

                for (int i = 0; i < _beforeState.Count; ++i)
                {
                    if (!_beforeState[i].Equals(_afterState[i]))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool Execute()
        {
            RestoreState(_afterState);
            return true;
        }

        public bool Unexecute()
        {
            RestoreState(_beforeState);
            return true;
        }

        private void RestoreState(List<NodeChannelData> data)
        {
            var masterPanel = MasterPanelPresenter.Instance.GetPanel(_panelName) as MasterChannelPanelItem;
            if (masterPanel != null)
            {
                // Clearing first makes the panel match the snapshot exactly instead of merging
                // with its current nodes.
                masterPanel.Nodes.Clear();

                foreach (var restore in data)
                {
                    var nodeData = NodeCollectionManager.Instance.GetNodeByAddress(restore.nodeAddr);
                    var panelNodeChannel = new PanelNodeChannel(nodeData.Key, restore.channels);
                    masterPanel.Nodes.Add(panelNodeChannel);
                }
                MasterPanelPresenter.Instance.QueryThenRelaunchPanel(this._panelName);
            }
        }
    }
}
