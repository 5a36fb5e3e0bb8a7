/*
 * Design-time designer that decides drag effects and handles drops onto a device frame. For drags
 * carrying "Node" data, each node is checked with the frame's CanAddDevice, and the aggregated
 * conclusion picks the effect. Any other data goes to ControlFilteringHelper, and its result and
 * state variables are cached in fields between drag-over and drop. On drop the node check is run
 * again. Node drops add devices, while other drops report each state variable's node address to
 * the frame before the base designer completes the drop. Warning, Error and Fatal conclusions show
 * the aggregated explanation in a dialog.
 */
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using TELTANEX.VALRIBEX.Controls.XType;
using TELTANEX.VALRIBEX.Storage;
using System.Windows.Forms;
using Utilities;
using Foundation.Interfaces;
using Foundation;

namespace TELTANEX.VALRIBEX.Controls
{
    public class TeltaNexDeviceFrameDesigner :
        ParentControlDesigner
    {
        #region Drag/Drop Support
        /// <summary>
        /// Set in Initialize. A component that is not an IDeviceFrame only triggers an assertion
        /// and leaves this null.
        /// </summary>
        private IDeviceFrame _deviceFrame;
        private IDesignerHost _host;
        /// <summary>
        /// Cached by the latest drag-enter or drag-over for non-node data, and reset to null for
        /// node data. HandleAnyOtherDrop reads both this and _dragStateVariables.
        /// </summary>
        protected GuardMethodResults _dragResult;
        protected List<StateVariableItem> _dragStateVariables;

        public override void Initialize(IComponent component)
        {
            _deviceFrame = component as IDeviceFrame;
            // Assumes the component is sited; a null Site throws here.
            _host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

            TelnetLog.Assert(_deviceFrame != null, "TeltaNexDeviceFrameDesigner was used on a non-deviceFrame.");

            base.Initialize(component);
        }

        protected override void OnDragEnter(DragEventArgs de)
        {
            base.OnDragEnter(de);
            
            // Enter and over share the same logic, so the effect and cached state follow the
            // latest drag event.
            OnDragEnterOver(de);
        }

        private void OnDragEnterOver(DragEventArgs de)
        {
            GuardMethodResults result = CheckForValidNodeData(de.Data);
            // NotApplicable means the data carries no "Node" format.
            if (result.Conclusion == ResultConclusion.NotApplicable)
            {
                // The helper's result and its state-variable list are kept for OnDragDrop, which
                // cannot rebuild them.
                _dragResult = ControlFilteringHelper.SetDefaultDragEffect(de, _host, out _dragStateVariables);
            }
            else
            {
                // We have drag results for Nodes
                _dragResult = null;
                // Cleared so that a later non-node drop cannot act on stale results.
                _dragStateVariables = null;

                switch (result.Conclusion)
                {
                    case ResultConclusion.Okay:
                    case ResultConclusion.Warning:
                    {
                        de.Effect = DragDropEffects.Copy | DragDropEffects.Move;
                        break;
                    }
                    // NotOkay gets no effect, and HandleNodeDrop does nothing for it.
                    case ResultConclusion.NotOkay:
                    {
                        de.Effect = DragDropEffects.None;
                        break;
                    }
                    case ResultConclusion.Error:
                    case ResultConclusion.Fatal:
                    {
                        // Error and Fatal get a non-None effect, unlike NotOkay. HandleNodeDrop
                        // shows their explanation in a dialog.
                        de.Effect = DragDropEffects.Scroll;
                        break;
                    }
                    default:
                    {
                        TelnetLog.Fail("Unexpected Guard Method Result.");
                        de.Effect = DragDropEffects.None;
                        break;
                    }
                }
            }
        }
        
        protected override void OnDragOver(DragEventArgs de)
        {
            base.OnDragOver(de);

            OnDragEnterOver(de);
        }

        /// <summary>
        /// Returns NotApplicable when there is no "Node" format. Otherwise it starts from
        /// NotApplicable and folds in each node's CanAddDevice result. An empty list gives Fatal
        /// with an internal-error explanation.
        /// </summary>
        private GuardMethodResults CheckForValidNodeData(IDataObject data)
        {
            if (data.GetDataPresent("Node"))
            {
                List<TELTANEX.VALRIBEX.Storage.Node> nodesDropped = GetNodeListFromData(data);

                if (nodesDropped != null && nodesDropped.Count > 0)
                {
                    GuardMethodResults results = new GuardMethodResults(ResultConclusion.NotApplicable);
                    foreach (Node node in nodesDropped)
                    {
                        results.AggregateWith(_deviceFrame.CanAddDevice(node));
                    }
                    return results;
                }
                else
                {
                    return new GuardMethodResults(ResultConclusion.Fatal,
                                                  new SimpleExplanation("Internal Error.  Unexpected drag/drop data was encountered."));
                }
            }

            return new GuardMethodResults(ResultConclusion.NotApplicable);
        }

        protected override void OnDragDrop(DragEventArgs de)
        {
            // Node results are never cached, so the check is repeated on the dropped data.
            GuardMethodResults result = CheckForValidNodeData(de.Data);

            if (result.Conclusion != ResultConclusion.NotApplicable)
            {
                HandleNodeDrop(de, result);
            }
            else
            {
                // A non-node drop depends on values cached during drag-enter or drag-over. Without
                // them the failure is logged and nothing is dropped.
                if (_dragStateVariables != null && _dragResult != null)
                {
                    HandleAnyOtherDrop(de);
                }
                else
                {
                    TelnetLog.Fail("Unexpected null was encountered.");
                }
            }
        }

        /// <summary>
        /// Okay adds the nodes. Warning adds them and then shows the explanation. Error and Fatal
        /// only show it. NotOkay does nothing.
        /// </summary>
        private void HandleNodeDrop(DragEventArgs de, GuardMethodResults nodeDragResults)
        {
            switch (nodeDragResults.Conclusion)
            {
                case ResultConclusion.Okay:
                {
                    AddNodesToDeviceFrame(de.Data);
                    break;
                }
                case ResultConclusion.Warning:
                {
                    AddNodesToDeviceFrame(de.Data);
                    
                    new Dialog<Answer>(DialogType.Information, "Device Frame", nodeDragResults.AggregatedExplanation, new Answer[] { Answer.OK });
                    break;
                }
                case ResultConclusion.Error:
                case ResultConclusion.Fatal:
                {
                    new Dialog<Answer>(DialogType.Information, "Device Frame", nodeDragResults.AggregatedExplanation, new Answer[] { Answer.OK });
                    
                    break;
                }
                case ResultConclusion.NotOkay:
                {
                    break;
                }
                default:
                {
                    TelnetLog.Fail("Unexpected guard method result type.");
                    break;
                }
            }
        }

        /// <summary>
        /// For Okay and Warning, the frame is told about each state variable's node address before
        /// base.OnDragDrop completes the drop. A Warning's dialog appears only after the drop.
        /// </summary>
        private void HandleAnyOtherDrop(DragEventArgs de)
        {
            switch (_dragResult.Conclusion)
            {
                case ResultConclusion.Okay:
                {
                    foreach (StateVariableItem sv in _dragStateVariables)
                    {
                        _deviceFrame.NotifyOfNewDeviceReferenceAdded(sv.NodeAddr);
                    }

                    base.OnDragDrop(de);

                    break;
                }
                case ResultConclusion.Warning:
                {
                    foreach (StateVariableItem sv in _dragStateVariables)
                    {
                        _deviceFrame.NotifyOfNewDeviceReferenceAdded(sv.NodeAddr);
                    }

                    base.OnDragDrop(de);

                    new Dialog<Answer>(DialogType.Information, "Device Frame", _dragResult.AggregatedExplanation, new Answer[] { Answer.OK });
                    
                    break;
                }
                case ResultConclusion.Error:
                case ResultConclusion.Fatal:
                {
                    new Dialog<Answer>(DialogType.Information, "Device Frame", _dragResult.AggregatedExplanation, new Answer[] { Answer.OK });
                    break;
                }
                // Unlike node drops, NotOkay is treated as unexpected here and only logged.
                case ResultConclusion.NotOkay:
                default:
                {
                    TelnetLog.Fail("Unexpected guard method result type.");
                    break;
                }
            }
        }
        
        /// <summary>
        /// Nodes are added one at a time, in the order they appear in the data. Each AddDevice can
        /// fire the frame's panel-changed callback.
        /// </summary>
        private void AddNodesToDeviceFrame(IDataObject data)
        {
            foreach (Node node in GetNodeListFromData(data))
            {
                _deviceFrame.AddDevice(node);
            }
        }

        private List<Node> GetNodeListFromData(IDataObject data)
        {
            // Tries the WinForms "Node" format first, then falls back to WPF drag data under the
            // same name.
            List<Node> nodesDropped = (List<Node>)data.GetData("Node");
            
            if (nodesDropped == null)
            {
                nodesDropped = (List<Node>)DragDropInterop.GetWpfDataItem(data, "Node");
            }

            // On missing data the method logs and returns an empty list, so callers can loop over
            // the result without a null check.
            TelnetLog.Assert(nodesDropped != null, "Unexpected data encountered on Drag/Drop");

            if (nodesDropped == null)
            {
                return new List<Node>();
            }

            // Returns a copy, so callers never alter the list held by the data object.
            return new List<Node>(nodesDropped);
        }
        #endregion
    }
}
