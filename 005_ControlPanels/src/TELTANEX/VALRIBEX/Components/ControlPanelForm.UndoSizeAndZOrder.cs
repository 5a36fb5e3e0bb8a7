/*
 * Holds the undo and redo commands nested in ControlPanelForm for designer properties, resizes and
 * z-order, a composite that groups commands, and DuplicateInfo with the grid of offsets used when
 * duplicating. The commands keep the panel's FormId and each control's site name, not object
 * references. On every call they look up the panel with LookupControlPanelForm and the controls
 * with FindControl. The size and z-order commands swap their stored values with the current ones
 * each time, so alternating calls toggle between two states. Each edit is wrapped in
 * component-changing and component-changed notices from IComponentChangeService.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Components.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Components
{
    using ControlPanels;

    /// <summary>
    /// A form that displays a collection of controls.
    /// </summary>
    public partial class ControlPanelForm : LegacyScreen, IDesignerPanel, IKeepRibbonLogicElsewhere, IClipboardCommands, IGroup,
                                            IEdit, IDelete, IDuplicate, IClipboardVisual, IOrder, IEditParameters, IAlign, ISize,
                                            ISpace, IReaddress, IThinkICan, IImportFromClipboard, ILaunch, IHaveSelectedItems,
                                            IInsertControls, IGuardClipboardCommands, IDontKnowMyRemote, IWindowViewModel,
                                            IHaveDockingPrecedence, IHaveCCPDesignerVisibilityInfo, IDisposable, IMustDieFirst,
                                            ICanCloseDuringActivation, IServiceContainer, ISupportMenu, IUndoControl,
                                            ISupportLayout<Point>, IHandle<SelectionEvent>, IHavePanelPresets
    {
        /// <summary>
        /// Undoes a change of a designer property of the panel.
        /// </summary>
        internal partial class UndoDesignerProperty : ICommand
        {
            /// <summary>
            /// Looks up the panel from formId on each call and reaches its designer through the
            /// custom form's site container. It raises component-changing before any value is
            /// written.
            /// </summary>
            public bool Execute()
            {
                ControlPanelForm panel = ControlPanelForm.LookupControlPanelForm(formId);
                var customForm = panel.CustomForm;
                IDesignerHost designerHost = (IDesignerHost)customForm.Site.Container;
                ParentControlDesigner designer = (ParentControlDesigner)designerHost.GetDesigner(customForm);
                IComponentChangeService changeService = (IComponentChangeService)designerHost.GetService(typeof(IComponentChangeService));

                changeService.OnComponentChanging(customForm, propertyDesc);

                if (propertyName == "Width" || propertyName == "Height")
                {
                    // Width and Height are not set as properties of those names. Instead they
                    // change one side of the designer's non-public GridSize, which is read and
                    // written back through reflection. Because Size is a struct, the edit must be
                    // written back with SetValue.
                    PropertyInfo gridSizeProperty = designer.GetType().GetProperty("GridSize", BindingFlags.Instance | BindingFlags.NonPublic);
                    Size gridSize = (Size)gridSizeProperty.GetValue(designer, null);
                    // A copy taken before the edit, sent as the old value in the change notice.
                    // Example: a grid of 8x8 and a Width of 16 give a new grid of 16x8, with 8x8
                    // reported as old.
                    Size oldGridSize = new Size(gridSize.Width, gridSize.Height);

                    if (propertyName == "Width")
                        gridSize.Width = (int)newValue;
                    else if (propertyName == "Height")
                        gridSize.Height = (int)newValue;

                    gridSizeProperty.SetValue(designer, gridSize, null);
                    changeService.OnComponentChanged(customForm, propertyDesc, gridSize, oldGridSize);
                }
                else
                {
                    // Any other name is set through a non-public instance property of that name if
                    // the designer type has one, otherwise through propertyDesc.
                    PropertyInfo property = designer.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.NonPublic);
                    if (property == null)
                        propertyDesc.SetValue(designer, newValue);
                    else
                        property.SetValue(designer, newValue, null);

                    changeService.OnComponentChanged(customForm, propertyDesc, oldValue, newValue);
                }

                return true;
            }
        }

        /// <summary>
        /// Undoes a resize of a set of controls.
        /// </summary>
        internal class UndoSize : ICommand
        {
            /// <summary>
            /// Controls are kept by site name and found again with FindControl on each call. The
            /// panel is found again from formId.
            /// </summary>
            private string[] ctrlNames;
            private Size[] oldSizes;
            private Size[] newSizes;
            /// <summary>
            /// The location to restore on the next call. Each Execute or Unexecute swaps it with
            /// the control's current location.
            /// </summary>
            private Point[] oldLocs;
            private FormId formId;

            /// <summary>
            /// data must hold a SizeData at every index of ctrls. The cast throws for any other
            /// item, and a shorter list throws when indexed.
            /// </summary>
            public UndoSize(ControlPanelForm form, List<Control> ctrls, ArrayList data)
            {
                formId = ((TeltaNexFormBase)form.form).FormId;
                ctrlNames = new string[ctrls.Count];
                oldSizes = new Size[ctrls.Count];
                newSizes = new Size[ctrls.Count];
                oldLocs = new Point[ctrls.Count];

                for (int i = 0; i < ctrls.Count; i++)
                {
                    ctrlNames[i] = ctrls[i].Site.Name;
                    SizeData sizeData = (SizeData)data[i];
                    newSizes[i] = sizeData.newSize;
                    oldSizes[i] = sizeData.oldSize;
                    oldLocs[i] = sizeData.oldLoc;
                }
            }

            /// <summary>
            /// Applies oldSizes, moves each control to the stored location and remembers where it
            /// was, so a later Execute moves it back. Example: stored (5,5) with the control at
            /// (8,8). Unexecute moves it to (5,5) and stores (8,8). Execute then returns it to
            /// (8,8) and stores (5,5).
            /// </summary>
            public bool Unexecute()
            {
                ControlPanelForm panel = ControlPanelForm.LookupControlPanelForm(formId);
                IComponentChangeService changeService = (IComponentChangeService)panel.Host.GetService(typeof(IComponentChangeService));

                for (int i = 0; i < ctrlNames.Length; i++)
                {
                    Control ctrl = ControlPanelForm.FindControl(panel, ctrlNames[i]);
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(ctrl.GetType());
                    PropertyDescriptor sizeProperty = properties.Find("Size", false);

                    // Changing is raised before Size and Location are touched and Changed after,
                    // so the designer sees the edit as one change of the Size property.
                    changeService.OnComponentChanging(ctrl, sizeProperty);
                    Point location = ctrl.Location;
                    ctrl.Size = oldSizes[i];
                    ctrl.Location = oldLocs[i];
                    oldLocs[i] = location;
                    changeService.OnComponentChanged(ctrl, sizeProperty, oldSizes[i], ctrl.Size);
                }

                return true;
            }

            /// <summary>
            /// Same steps as Unexecute but with newSizes, using the location stored by the previous
            /// call.
            /// </summary>
            public bool Execute()
            {
                ControlPanelForm panel = ControlPanelForm.LookupControlPanelForm(formId);
                IComponentChangeService changeService = (IComponentChangeService)panel.Host.GetService(typeof(IComponentChangeService));

                for (int i = 0; i < ctrlNames.Length; i++)
                {
                    Control ctrl = ControlPanelForm.FindControl(panel, ctrlNames[i]);
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(ctrl.GetType());
                    PropertyDescriptor sizeProperty = properties.Find("Size", false);

                    changeService.OnComponentChanging(ctrl, sizeProperty);
                    Point location = ctrl.Location;
                    ctrl.Size = newSizes[i];
                    ctrl.Location = oldLocs[i];
                    oldLocs[i] = location;
                    changeService.OnComponentChanged(ctrl, sizeProperty, oldSizes[i], ctrl.Size);
                }

                return true;
            }

            /// <summary>
            /// One control's old size, new size and prior location, as expected in the
            /// constructor's data list.
            /// </summary>
            public class SizeData
            {
                public Size oldSize;
                public Size newSize;
                public Point oldLoc;

                public SizeData(Size oldSize, Size newSize, Point oldLoc)
                {
                    this.oldSize = oldSize;
                    this.newSize = newSize;
                    this.oldLoc = oldLoc;
                }
            }
        }

        /// <summary>
        /// Undoes a change of the z-order of a set of controls.
        /// </summary>
        internal class UndoZOrder : ICommand
        {
            /// <summary>
            /// For each control: its site name, the child index to apply next, and the ParentID of
            /// its IHProContainer parent. The ParentID is Guid.Empty when the parent is not an
            /// IHProContainer.
            /// </summary>
            private string[] ctrlNames;
            private Guid[] parentIDs;
            private int[] indexes;
            private FormId formId;

            public UndoZOrder(ControlPanelForm cpf, Control[] ctrls)
            {
                formId = ((TeltaNexFormBase)cpf.form).FormId;
                ctrlNames = new string[ctrls.Length];
                indexes = new int[ctrls.Length];
                parentIDs = new Guid[ctrls.Length];

                for (int i = 0; i < ctrls.Length; i++)
                {
                    ctrlNames[i] = ctrls[i].Site.Name;
                    // The index in the parent's Controls collection, which is the z-order WinForms
                    // uses among siblings.
                    indexes[i] = ctrls[i].Parent.Controls.GetChildIndex(ctrls[i]);

                    if (ctrls[i].Parent is IHProContainer)
                        parentIDs[i] = ((IHProContainer)ctrls[i].Parent).ParentID;
                    else
                        parentIDs[i] = Guid.Empty;
                }
            }

            /// <summary>
            /// For each control, swaps the stored index with the current one, so each call restores
            /// the order that held before the last call. If the parent cannot be found, that
            /// control is skipped and an error is logged. The method still returns true.
            /// </summary>
            public bool Unexecute()
            {
                ControlPanelForm panel = ControlPanelForm.LookupControlPanelForm(formId);

                for (int i = 0; i < ctrlNames.Length; i++)
                {
                    Control ctrl = ControlPanelForm.FindControl(panel, ctrlNames[i]);
                    int currentIndex = GetChildIndex(ctrl, i, panel);

                    if (currentIndex != -1)
                    {
                        ctrl.Parent.Controls.SetChildIndex(ctrl, indexes[i]);
                        indexes[i] = currentIndex;
                    }
                    else
                    {
                        TeltaNexLog.Log(0, logType.Error, logCategory.Application, logPriority.Medium, DateTime.Now,
                                    "Undo for Z-Order Failed", "Unable to resolve reference to parent control. ");
                    }
                }

                return true;
            }

            /// <summary>
            /// Same steps as Unexecute. Because both methods swap, calling either one moves each
            /// control between its two recorded indexes.
            /// </summary>
            public bool Execute()
            {
                ControlPanelForm panel = ControlPanelForm.LookupControlPanelForm(formId);

                for (int i = 0; i < ctrlNames.Length; i++)
                {
                    Control ctrl = ControlPanelForm.FindControl(panel, ctrlNames[i]);
                    int currentIndex = GetChildIndex(ctrl, i, panel);

                    if (currentIndex != -1)
                    {
                        ctrl.Parent.Controls.SetChildIndex(ctrl, indexes[i]);
                        indexes[i] = currentIndex;
                    }
                    else
                    {
                        TeltaNexLog.Log(0, logType.Error, logCategory.Application, logPriority.Medium, DateTime.Now,
                                    "Undo for Z-Order Failed", "Unable to resolve reference to parent control. ");
                    }
                }

                return true;
            }

            /// <summary>
            /// Finds the control's current index in the parent recorded at construction. That
            /// parent is MenuForm for Guid.Empty, otherwise the IHProContainer with the stored
            /// ParentID. If the control is no longer under that parent, a control with the same
            /// name is looked up there. Returns -1 only when no container with that ParentID is
            /// found.
            /// </summary>
            private int GetChildIndex(Control ctrl, int index, ControlPanelForm cpf)
            {
                if (parentIDs[index] == Guid.Empty)
                {
                    if (ctrl.Parent != cpf.MenuForm)
                        ctrl = ControlPanelForm.FindControl(cpf.MenuForm, ctrl.Name);

                    return cpf.MenuForm.Controls.GetChildIndex(ctrl);
                }

                Control parent = FindParentControl(cpf, parentIDs[index]);
                if (parent != null)
                {
                    if (ctrl.Parent != parent)
                        ctrl = ControlPanelForm.FindControl(parent, ctrl.Name);

                    return parent.Controls.GetChildIndex(ctrl);
                }

                return -1;
            }

            /// <summary>
            /// Depth-first search in which each child is tested before its own children, so the
            /// first match in control order wins. Returns null when nothing matches.
            /// </summary>
            private Control FindParentControl(Control parent, Guid parentID)
            {
                foreach (Control child in parent.Controls)
                {
                    if (child is IHProContainer && ((IHProContainer)child).ParentID == parentID)
                        return child;

                    if (child.Controls.Count > 0)
                    {
                        Control found = FindParentControl(child, parentID);
                        if (found != null)
                            return found;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// A set of commands that are executed and undone together.
        /// </summary>
        internal class UndoComposite : ICommand
        {
            /// <summary>
            /// Child commands in the order they were added. Execute runs them in this order and
            /// Unexecute in reverse, so later steps are undone first.
            /// </summary>
            private List<ICommand> _commands = new List<ICommand>();

            public UndoComposite()
            {
            }

            public void Add(ICommand cmd)
            {
                _commands.Add(cmd);
            }

            public int Count
            {
                get { return _commands.Count; }
            }

            /// <summary>
            /// The children's return values are ignored. An empty composite does nothing and still
            /// returns true.
            /// </summary>
            public bool Execute()
            {
                foreach (ICommand command in _commands)
                    command.Execute();

                return true;
            }

            public bool Unexecute()
            {
                for (int i = _commands.Count - 1; i >= 0; i--)
                    _commands[i].Unexecute();

                return true;
            }
        }

        /// <summary>
        /// Settings and grid positions used when duplicating controls.
        /// </summary>
        internal class DuplicateInfo
        {
            /// <summary>
            /// Index into _grid of the offset for the current copy, advanced by Increment.
            /// </summary>
            private int _gridIndex;
            private CopyRepeatForm.DuplicateLayout _layout;
            private int _incrementValue;
            /// <summary>
            /// Starts at the increment amount and grows by it on each Increment. For example, an
            /// amount of 2 gives 2, 4, 6.
            /// </summary>
            private int _counter;
            private bool _detach;
            private bool _reassign;
            private BumpType _type;
            private List<Point> _grid = new List<Point>();

            public DuplicateInfo(int incrementAmount, int rows, int columns, int deltaX, int deltaY, CopyRepeatForm.DuplicateLayout layout, BumpType type)
            {
                _incrementValue = _counter = incrementAmount;
                _detach = false;
                _reassign = false;
                _type = type;
                _layout = layout;
                PerformGridLayout(rows, columns, deltaX, deltaY);
            }

            /// <summary>
            /// Offsets start one step away, so the source position (0,0) is never in the grid. Row
            /// gives rows points along X: rows 3 with deltaX 20 gives (20,0), (40,0), (60,0).
            /// Column gives columns points along Y. TableRowFirst fills row by row: rows 2, columns
            /// 2, deltaX 10 and deltaY 5 give (10,5), (20,5), (10,10), (20,10). TableColumnFirst
            /// gives (10,5), (10,10), (20,5), (20,10). Any other layout leaves the grid empty.
            /// </summary>
            private void PerformGridLayout(int rows, int columns, int deltaX, int deltaY)
            {
                switch (_layout)
                {
                    case CopyRepeatForm.DuplicateLayout.Row:
                        for (int row = 1; row <= rows; row++)
                            _grid.Add(new Point(deltaX * row, 0));
                        break;
                    case CopyRepeatForm.DuplicateLayout.TableRowFirst:
                        for (int row = 1; row <= rows; row++)
                        {
                            for (int column = 1; column <= columns; column++)
                                _grid.Add(new Point(deltaX * column, deltaY * row));
                        }
                        break;
                    case CopyRepeatForm.DuplicateLayout.Column:
                        for (int column = 1; column <= columns; column++)
                            _grid.Add(new Point(0, deltaY * column));
                        break;
                    case CopyRepeatForm.DuplicateLayout.TableColumnFirst:
                        for (int column = 1; column <= columns; column++)
                        {
                            for (int row = 1; row <= rows; row++)
                                _grid.Add(new Point(deltaX * column, deltaY * row));
                        }
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Moves the counter and the grid position together, one step per duplicated copy.
            /// </summary>
            public void Increment()
            {
                _counter += _incrementValue;
                _gridIndex++;
            }

            public int Counter
            {
                get { return _counter; }
                set { _counter = value; }
            }

            /// <summary>
            /// Reads _grid at _gridIndex. Once Increment passes the last point, or when the grid is
            /// empty, the List indexer throws ArgumentOutOfRangeException.
            /// </summary>
            public Point CurrentPoint
            {
                get { return _grid[_gridIndex]; }
            }

            public int IncrementValue
            {
                get { return _incrementValue; }
                set { _incrementValue = value; }
            }

            public bool Detach
            {
                get { return _detach; }
                set { _detach = value; }
            }

            public bool Reassign
            {
                get { return _reassign; }
                set { _reassign = value; }
            }

            public BumpType Type
            {
                get { return _type; }
                set { _type = value; }
            }
        }
    }
}
