/*
 * Constructing the manager subscribes it to the event aggregator, tools are then registered with
 * their item models through AddControl, and each WorkspaceChangedMessage moves the matching
 * registered tools, their models and their sub-item routers onto the new workspace.
 * SetIsCheckedBinding stands apart and binds a toggle's checked state once.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Utilities.Ribbons
{
    /// <summary>
    /// Keeps the ribbon's tools pointed at the active workspace: when the workspace changes, every
    /// tool declared by the workspace's type, and its sub-items, act on that workspace from then on.
    /// </summary>
    public class RibbonContextManager : IRibbonContextManager, IHandle<WorkspaceChangedMessage>
    {
        /// <summary>
        /// Pairs stay in registration order and are never removed, so a control added twice is
        /// updated twice.
        /// </summary>
        private readonly List<KeyValuePair<Control, IRibbonItemModel>> _controls = new List<KeyValuePair<Control, IRibbonItemModel>>();

        public RibbonContextManager(IEventAggregator events)
        {
            events.Subscribe(this);
        }

        public void AddControl(Control control, IRibbonItemModel model)
        {
            if (control != null)
                _controls.Add(new KeyValuePair<Control, IRibbonItemModel>(control, model));
        }

        public void Handle(WorkspaceChangedMessage message)
        {
            object workspace = message.Workspace;
            // A null workspace leaves every tool on the workspace it had before.
            if (workspace == null)
                return;

            foreach (KeyValuePair<Control, IRibbonItemModel> pair in _controls)
            {
                IRibbonItemModel model = pair.Value;
                // IsInstanceOfType also matches tools declared by a base class or interface of the
                // workspace; a model with no declaring type never follows a workspace.
                if (model.DeclaringType == null || !model.DeclaringType.IsInstanceOfType(workspace))
                    continue;

                model.DataContext = workspace;
                // The control's data context matters because the click handler set up by
                // RibbonCreationHelper invokes the member on tool.DataContext.
                pair.Key.DataContext = workspace;

                if (model.SubItems != null)
                {
                    // Each router keeps its method and only changes the view model it calls.
                    foreach (ISubItemActionRouter router in model.SubItems)
                        router.UpdateViewModelAndMethod(workspace, router.MethodToFire);
                }
            }
        }

        /// <summary>
        /// A tool made from a bool property shows that property as its checked state.
        /// </summary>
        public void SetIsCheckedBinding(IRibbonItemModel item, Control control, object dataContext)
        {
            var toggle = control as ToggleButton;
            // Only a toggle button made from a bool or bool? property gets a binding; any other
            // pair is left untouched.
            if (toggle == null || item.MemberType != MemberTypes.Property ||
                (item.PropertyType != typeof(bool) && item.PropertyType != typeof(bool?)))
                return;

            toggle.DataContext = dataContext;
            PropertyInfo property = item.DeclaringType.GetProperty(item.Name);
            // A property with no setter is bound one way, since a two-way binding could not write
            // to it.
            var mode = property != null && property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay;
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding(item.Name) { Mode = mode });
        }
    }
}
