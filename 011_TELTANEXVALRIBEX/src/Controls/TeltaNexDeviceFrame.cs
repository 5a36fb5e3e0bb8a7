/*
 * A container panel that hosts a device-swapper control built and owned by DeviceSwapperViewModel.
 * The view model holds the device order, and the frame forwards most device and state-variable
 * guard checks to it. The swapper's position follows DeviceChooserAlignment and is recomputed on
 * every resize. Persistence is split in two: the alignment is stored in the property hashtable
 * under "DeviceSwapperAlignment", and the view model's data is written as XML inside a
 * "DeviceSwappingData" complex-properties element. CanAddControl rejects nested frames and three
 * other control types, and rejected control names can merge into one explanation.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Controls.XType;
using Utilities;
using Foundation;
using Foundation.Interfaces;
using System.Windows.Forms.Design;
using System.Text;
using System.Linq.Expressions;
using System.Collections;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Device Frame Control
    /// </summary>
    [Designer(typeof(TeltaNexDeviceFrameDesigner))]
    [ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.Device Frame.png"), 
    ToolboxName("Device Frame"),
    ToolboxOrder(10),
    TeltaNexContainer]
    public class TeltaNexDeviceFrame
        : TeltaNexPanel
        , IDeviceFrame
    {
        /// <summary>
        /// This control is created by the view model, added as a child in the constructor and
        /// positioned only by AlignDeviceChooser.
        /// </summary>
        private Control _swapperControl;
        private DeviceSwapperViewModel _swapperViewModel;
        /// <summary>
        /// Stays null until SetCustomPanelChangedCallback is called. AddDevice notifies it only
        /// when it is set.
        /// </summary>
        private ICustomPanelChanged _customPanelChanged;
        
        public TeltaNexDeviceFrame()
        {
            // The lambda reads Devices, and so the view model's current order, each time it is
            // invoked.
            DeviceOrderProperty = new DeviceOrderProperty(this, () => Devices);
            
            // GetAllReaddressables is passed as a method group, so the view model can ask for the
            // frame's readdressable controls whenever it needs them.
            this._swapperViewModel = new DeviceSwapperViewModel(this.GetAllReaddressables, this);
            this._swapperControl = _swapperViewModel.SwapperView();
            // Being a child control, the swapper is disposed together with the frame by the base
            // Control disposal.
            this.Controls.Add(_swapperControl);
            
            // The centre and right positions depend on Width, so any resize has to re-run the
            // alignment.
            this.SizeChanged += new EventHandler(TeltaNexDeviceFrame_SizeChanged);

            HelpLink = "Device_Frame.htm";
        }

        /// <summary>
        /// Builds a new list on each call, holding every control visited by WalkForm under this
        /// frame that implements IHProReaddressable. The list is empty when none do.
        /// </summary>
        public List<IHProReaddressable> GetAllReaddressables()
        {
            List<IHProReaddressable> allReaddressables = new List<IHProReaddressable>();

            IHProContainerHelper.WalkForm(this.Controls,
                delegate(Control ctrl, object nullArgs)
                {
                    IHProReaddressable readdressable = ctrl as IHProReaddressable;
                    if (readdressable != null)
                    {
                        allReaddressables.Add(readdressable);
                    }
                }, null);

            return allReaddressables;
        }
        
        /// <summary>
        /// Starts at HorizontalAlignment.Left, the enum's zero value. Because the setter only
        /// re-aligns on a change, the first positioning happens on a resize or when a different
        /// alignment is set.
        /// </summary>
        private HorizontalAlignment _deviceChooserAlignment;

        [DisplayName("Horizontal Alignment")]
        [Description("The horizontal alignment of the combo box.")]
        [Category("Combo Box")]
        public HorizontalAlignment DeviceChooserAlignment
        {
            get
            {
                return _deviceChooserAlignment;
            }
            set
            {
                // An unchanged value is ignored, so setting the same alignment again does not move
                // the swapper.
                if (_deviceChooserAlignment != value)
                {
                    _deviceChooserAlignment = value;
                    AlignDeviceChooser();
                }
            }
        }

        [Browsable(false)]
        public ReadOnlyCollection<INameAndAddress> Devices
        {
            get
            {
                // There is no backing field; the order lives in the view model. The property is
                // hidden from the grid because DeviceOrderProperty presents it there.
                return _swapperViewModel.DeviceOrder;
            }
            set
            {
                _swapperViewModel.DeviceOrder = value;
            }
        }

        [Editor("TELTANEX.VALRIBEX.Controls.DeviceOrderEditor", typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Combo Box")]
        [DisplayName("Devices")]
        [Description("List of assigned devices.  The topmost device in this list is the default selection.")]
        [TypeConverter(typeof(NameAndAddressCollectionTypeConverter))]
        [DisallowsMultiSelectionEditing]
        public DeviceOrderProperty DeviceOrderProperty { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override string HappyClassName
        {
            get
            {
                return "Device Frame";
            }
        }

        /// <summary>
        /// Only the x position varies and y is always 0. With a frame 300 wide and a swapper 100
        /// wide, Center gives x = (300-100)/2 = 100 and Right gives x = 200. Integer division
        /// truncates odd differences, and a swapper wider than the frame gives a negative x.
        /// </summary>
        private void AlignDeviceChooser()
        {
            Point location;
            switch (_deviceChooserAlignment)
            {
                case HorizontalAlignment.Left:
                    location = new Point(0, 0);
                    break;

                case HorizontalAlignment.Center:
                    location = new Point((this.Width - _swapperControl.Width) / 2, 0);
                    break;

                case HorizontalAlignment.Right:
                    location = new Point(this.Width - _swapperControl.Width, 0);
                    break;

                // Point.Empty is (0,0), so an unknown value is logged and then placed the same as
                // Left.
                default:
                    TelnetLog.Fail("Unexpected Enum Encountered");
                    location = Point.Empty;
                    break;
            }

            _swapperControl.Location = location;
        }

        /// <summary>
        /// Starts from Okay and aggregates an Error for each rejected type name, compared by full
        /// type name. Distinct types have distinct full names, so at most one check matches per
        /// call. Unlisted types stay Okay.
        /// </summary>
        public GuardMethodResults CanAddControl(string controlTypeName)
        {
            GuardMethodResults results = new GuardMethodResults( ResultConclusion.Okay );

            if (controlTypeName == typeof(TeltaNexDeviceFrame).FullName)
            {
                // Nesting uses a SimpleExplanation, while the other rejections use
                // CanAddControlExplanation, which can merge with others of its kind.
                results.AggregateWith(new GuardMethodResults(ResultConclusion.Error,
                    new SimpleExplanation("Device Frames cannot be nested.")));
            }

            if (controlTypeName == typeof(TeltaNexRegionButton).FullName)
            {
                results.AggregateWith(new GuardMethodResults(ResultConclusion.Error,
                    new CanAddControlExplanation("Region Control")));
            }

            if (controlTypeName == typeof(TeltaNexOnOffSystemButton).FullName)
            {
                results.AggregateWith(new GuardMethodResults(ResultConclusion.Error,
                    new CanAddControlExplanation("System Button")));
            }

            if (controlTypeName == typeof(TeltaNexSystemLed).FullName)
            {
                results.AggregateWith(new GuardMethodResults(ResultConclusion.Error,
                    new CanAddControlExplanation("System Led")));
            }

            return results;
        }

        private void TeltaNexDeviceFrame_SizeChanged(object sender, EventArgs e)
        {
            AlignDeviceChooser();
        }

        /// <summary>
        /// The view model is updated first, so the callback fires only after the new device is in
        /// the order.
        /// </summary>
        public void AddDevice(Node newNode)
        {
            _swapperViewModel.AddDevice(newNode);

            if (_customPanelChanged != null)
            {
                _customPanelChanged.NotifyCustomPanelChanged();
            }
        }

        /// <summary>
        /// This and the other Can* methods below forward unchanged to the view model, which holds
        /// the rules.
        /// </summary>
        public GuardMethodResults CanAddDevice(Node newNode)
        {
            return _swapperViewModel.CanAddDevice(newNode);
        }
        
        public GuardMethodResults CanAddStateVariable(StateVariableItem sv)
        {
            return _swapperViewModel.CanAddStateVariable(sv);
        }
        
        public GuardMethodResults CanAddStateVariables(IEnumerable<StateVariableItem> stateVariableItemEnumeration)
        {
            return _swapperViewModel.CanAddStateVariables(stateVariableItemEnumeration);
        }

        /// <summary>
        /// Only the view model is disposed here. Child controls, including the swapper, are left to
        /// base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _swapperViewModel.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The "DeviceSwappingData" tag must match the tag ReadComplexProperties checks. The
        /// frame's element is written before the base class writes its own.
        /// </summary>
        public override void WriteComplexProperties(XmlTextWriter w)
        {
            w.WriteStartElement("ComplexProperties");
            w.WriteAttributeString("Tag", "DeviceSwappingData");
            _swapperViewModel.ToXml(w);
            w.WriteEndElement();

            base.WriteComplexProperties(w);
        }

        /// <summary>
        /// Every tag, including this one, is also passed on to the base class.
        /// </summary>
        public override void ReadComplexProperties(XmlTextReader r, string tag)
        {
            if (tag == "DeviceSwappingData")
            {
                _swapperViewModel.FromXml(r);
            }
            base.ReadComplexProperties(r, tag);
        }

        public override void ReadProperties(Hashtable h)
        {
            // The hashtable must hold "DeviceSwapperAlignment" as a valid HorizontalAlignment
            // name. A missing key makes Enum.Parse throw ArgumentNullException. Assigning through
            // the property, rather than the field, positions the swapper when the value changes.
            DeviceChooserAlignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), (string)h["DeviceSwapperAlignment"]);
            base.ReadProperties(h);
        }

        public override void WriteProperties(Hashtable h)
        {
            // Hashtable.Add throws if the key is already present, so this key must not be written
            // twice.
            h.Add("DeviceSwapperAlignment", DeviceChooserAlignment.ToString());
            base.WriteProperties(h);
        }
        
        public GuardMethodResults CanAddNewDeviceReference(ushort nodeID)
        {
            return _swapperViewModel.CanAddNewDeviceReference(nodeID);
        }

        public GuardMethodResults NotifyOfNewDeviceReferenceAdded(ushort nodeID)
        {
            return _swapperViewModel.NotifyOfNewDeviceReferenceAdded(nodeID);
        }
        
        /// <summary>
        /// Replaces any earlier callback. Passing null turns notification off.
        /// </summary>
        public void SetCustomPanelChangedCallback(ICustomPanelChanged callback)
        {
            _customPanelChanged = callback;
        }

        /// <summary>
        /// Collects the display names of rejected controls. CanAggregateWith and Combine let
        /// several rejections be merged into a single message.
        /// </summary>
        private class CanAddControlExplanation
            : GuardMethodExplanation
        {
            /// <summary>
            /// A set, so the same control name added twice is listed once.
            /// </summary>
            private HashSet<string> _controlsThatCantBeAdded;

            public CanAddControlExplanation(string controlThatCantBeAdded)
            {
                _controlsThatCantBeAdded = new HashSet<string>(){controlThatCantBeAdded};
            }

            /// <summary>
            /// One name gives a single sentence. Several give a header followed by each name on its
            /// own line, in set enumeration order. The last return is reached only if the set is
            /// empty, which cannot happen after construction because the constructor always adds a
            /// name.
            /// </summary>
            public override string ToString()
            {
                TelnetLog.Assert(_controlsThatCantBeAdded.Count > 0);

                if (_controlsThatCantBeAdded.Count == 1)
                {
                    return String.Format("The {0} cannot be added to the device frame.", _controlsThatCantBeAdded.First());
                }
                else if (_controlsThatCantBeAdded.Count > 1)
                {
                    StringBuilder controlNames = new StringBuilder();
                    controlNames.Append("The following controls cannot be added to the device frame:");

                    foreach (string controlName in _controlsThatCantBeAdded)
                    {
                        controlNames.Append("\n");
                        controlNames.Append(controlName);
                    }

                    return controlNames.ToString();
                }

                return "An internal error was encountered.";
            }

            public override bool CanAggregateWith(IGuardMethodExplanation otherExplanation)
            {
                // Only another CanAddControlExplanation merges; other explanation types stay
                // separate.
                return otherExplanation is CanAddControlExplanation;
            }

            protected override void Combine(IGuardMethodExplanation otherExplanation)
            {
                CanAddControlExplanation otherCanAddControlExplanation = (CanAddControlExplanation)otherExplanation;
                // This instance's set grows, and the other explanation's set is left unchanged.
                _controlsThatCantBeAdded.UnionWith(otherCanAddControlExplanation._controlsThatCantBeAdded);
            }
        }
    }
}
