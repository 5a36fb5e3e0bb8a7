using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Tells whether a control or parameters may go into a place of the panel being designed. The
    /// place is a container of the panel; every device frame it lies in has a say (a frame refuses
    /// some controls and parameters of devices other than its own).
    /// </summary>
    public static class ControlFilteringHelper
    {
        /// <summary>
        /// Whether a control of the named type may be put into the given container; without one,
        /// into the host's panel itself.
        /// </summary>
        public static GuardMethodResults IsControlAllowedInThisContext(string controlTypeName, IDesignerHost host, Control parent = null)
        {
            GuardMethodResults results = new GuardMethodResults(ResultConclusion.Okay);
            foreach (IDeviceFrame frame in DeviceFramesAround(parent ?? host.RootComponent as Control))
            {
                results.AggregateWith(frame.CanAddControl(controlTypeName));
            }
            return results;
        }

        /// <summary>
        /// Whether the parameters may be shown by the given control where it lies.
        /// </summary>
        public static GuardMethodResults AreTheseStateVariablesAllowedInThisContext(List<StateVariableItem> stateVariableItems, Control svControl)
        {
            GuardMethodResults results = new GuardMethodResults(ResultConclusion.Okay);
            if (svControl != null)
            {
                foreach (IDeviceFrame frame in DeviceFramesAround(svControl.Parent))
                {
                    results.AggregateWith(frame.CanAddStateVariables(stateVariableItems));
                }
            }
            return results;
        }

        public static List<StateVariableItem> ToStateVariableItemList(List<StateVariable> stateVariables)
        {
            List<StateVariableItem> items = new List<StateVariableItem>();
            foreach (StateVariable sv in stateVariables)
            {
                items.Add(new StateVariableItem(sv));
            }
            return items;
        }

        /// <summary>
        /// Checks dragged parameters, or a dragged toolbox control, against the place under the
        /// mouse and sets the drag effect: allowed drags keep or get Copy, refused ones None, and
        /// erroneous ones Scroll, so that their drop still arrives and can show why. The dragged
        /// parameters come back in stateVariables (empty when none are dragged).
        /// </summary>
        public static GuardMethodResults SetDefaultDragEffect(DragEventArgs de, IDesignerHost host, out List<StateVariableItem> stateVariables)
        {
            GuardMethodResults results = new GuardMethodResults(ResultConclusion.Okay);
            Control target = ControlAtScreenPoint(host.RootComponent as Control, new Point(de.X, de.Y));

            List<StateVariable> dragged = de.Data.GetData("StateVariable") as List<StateVariable>
                ?? DragDropInterop.GetWpfDataItem(de.Data, "StateVariable") as List<StateVariable>;
            stateVariables = dragged != null ? ToStateVariableItemList(dragged) : new List<StateVariableItem>();

            if (stateVariables.Count > 0)
            {
                foreach (IDeviceFrame frame in DeviceFramesAround(target))
                {
                    results.AggregateWith(frame.CanAddStateVariables(stateVariables));
                }
            }
            else
            {
                IToolboxService toolbox = host.GetService(typeof(IToolboxService)) as IToolboxService;
                ToolboxItem item = toolbox != null ? toolbox.DeserializeToolboxItem(de.Data, host) : null;
                if (item != null)
                {
                    results.AggregateWith(IsControlAllowedInThisContext(item.TypeName, host, target));
                }
            }

            if (!results.Success)
            {
                de.Effect = results.Conclusion == ResultConclusion.NotOkay ? DragDropEffects.None : DragDropEffects.Scroll;
            }
            else if (stateVariables.Count > 0)
            {
                de.Effect = DragDropEffects.Copy;
            }
            return results;
        }

        private static IEnumerable<IDeviceFrame> DeviceFramesAround(Control control)
        {
            for (; control != null; control = control.Parent)
            {
                IDeviceFrame frame = control as IDeviceFrame;
                if (frame != null)
                    yield return frame;
            }
        }

        /// <summary>
        /// The innermost visible control under the screen point, starting from root.
        /// </summary>
        private static Control ControlAtScreenPoint(Control root, Point screenPoint)
        {
            Control target = root;
            while (target != null)
            {
                Control child = target.GetChildAtPoint(target.PointToClient(screenPoint), GetChildAtPointSkip.Invisible);
                if (child == null)
                    break;
                target = child;
            }
            return target;
        }
    }
}
