using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
	public class PopupMVSliders : TeltaNexFormBase
	{
		private Control _callingControl;
		private StateVariableItem[] _SVItems;
		private PreferredControl _preferedCtrl;
		private const int NOMINAL_SLOTS = 8;
		private const int SLOT_WIDTH = 100;
		private const int SCROLL_FACTOR = 100;
		private Font _sFont = new Font("Estrangelo Edessa", 9);
		private Font _fFont = new Font("Microsoft Sans Serif", 7);
		private int _ctrlId = 0;
		private int _ctrlHt;
		private int _scrollOffset = 0;
		public int _controlOffset = 0;
		private HScrollBar _scrollBar;
		private int _firstSlot = 0;
		private int _lastSlot;
		private bool _haveForceButtons = false;
		private ForceButton[] _forceButtons;
		private class ControlSlot
		{
			public bool _attached = false;
			public int _slotOffset;
			public int _ctrlIdx;
			public TeltaNexAnnotation _label;
			public TeltaNexSVControl _control;
			public TeltaNexTextBox _textbox;
			public ForceButton _force;
		}
		private ControlSlot[] _slots;

		/// <summary>
		/// Creates a new Multi-Value sliders control form
		/// </summary>
		public PopupMVSliders()
		{
			InitializeComponent();
			BackColor = Color.FromArgb(40, 40, 40);
			ForeColor = Color.WhiteSmoke;
			BackgroundImage = null;
			DrawRecycleButton = false;
		}
		/// <summary>
		/// List of StateVariables items to be populated in the simulator form
		/// </summary>
		public StateVariableItem[] StateVariableItems
		{
			set
			{
				// Each item is copied, so later edits to the caller's array do not reach the
				// popup. Adjunct is copied separately after the copy constructor. A null or empty
				// array stores null.
				if (value != null && value.Length > 0)
				{
					_SVItems = new StateVariableItem[value.Length];
					for (int i = 0; i < value.Length; i++)
					{
						_SVItems[i] = new StateVariableItem(value[i]);
						_SVItems[i].Adjunct = value[i].Adjunct;
					}
				}
				else
				{
					_SVItems = null;
				}
			}
			get
			{
				return _SVItems;
			}
		}
		/// <summary>
		/// The control which called this form.
		/// </summary>
		public Control CallingControl
		{
			get { return _callingControl; }
			set { _callingControl = value; }
		}
		/// <summary>
		/// The preffered type of control used inside the table.
		/// </summary>
		public PreferredControl ControlPreferrence
		{
			get { return _preferedCtrl; }
			set { _preferedCtrl = value; }
		}
		/// <summary>
		/// Used for rendering.
		/// </summary>
		public override bool CanConvertToCustom { get { return false; } }
		/// <summary>
		/// Overriden to prevent container from forcing autoscroll position.
		/// </summary>
		/// <param name="levent"></param>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			// AutoScroll is cleared before and after the base layout, so the container cannot turn
			// scrolling on or reset the position. Scrolling is done by hand with _scrollBar.
			AutoScroll = false;
			base.OnLayout(levent);
			AutoScroll = false;
		}
		/// <summary>
		/// Creates the form and its elements based on the array of state variable items
		/// </summary>
		public void Generate()
		{
			// Generate expects StateVariableItems to be set to a non-empty list first. At most
			// eight columns are visible at once. For example, 8 slots give 8*100 + 20 = 820
			// pixels.
			int numSlots = _SVItems.Length < NOMINAL_SLOTS ? _SVItems.Length : NOMINAL_SLOTS;
			int totWidth = numSlots * SLOT_WIDTH + 20;
			if (_callingControl != null)
			{
				Point screenLoc = _callingControl.PointToScreen(new Point(0, 0));
				// The popup is centred horizontally on the right edge of the calling control and
				// aligned with its top.
				Point calcLoc = new Point(screenLoc.X + _callingControl.Width - totWidth / 2, screenLoc.Y);
				DesktopLocation = calcLoc;
			}
			// Each height leaves room above and below the control for the label, the optional
			// textbox and the force button. For example, a fader at 200 gives 395.
			switch (_preferedCtrl)
			{
				case PreferredControl.FADER:
					_ctrlHt = 200;
					ClientSize = new Size(totWidth, 395);
					break;
				case PreferredControl.MULTI_BUTTON:
					_ctrlHt = 50;
					ClientSize = new Size(totWidth, 245);
					break;
				case PreferredControl.METER:
					_ctrlHt = 100;
					ClientSize = new Size(totWidth, 295);
					break;
				case PreferredControl.LED:
				case PreferredControl.COLORLED:
					_ctrlHt = 30;
					ClientSize = new Size(totWidth, 215);
					break;
				case PreferredControl.COMBO:
					_ctrlHt = 21;
					ClientSize = new Size(totWidth, 195);
					break;
				case PreferredControl.SPINNER:
				case PreferredControl.TEXTBOX:
				case PreferredControl.ON_OFF:
					_ctrlHt = 24;
					ClientSize = new Size(totWidth, 195);
					break;
			}
			// show horizontal scroll bar if SVItems is bigger than the NOMINAL_SLOTS
			if (_SVItems.Length > NOMINAL_SLOTS)
			{
				// The form grows by the bar height so the bar sits below the slots instead of
				// covering them.
				ClientSize = new Size(ClientSize.Width, ClientSize.Height + _scrollBar.Height);
				_scrollBar.Width = ClientSize.Width;
				_scrollBar.Top = ClientSize.Height - _scrollBar.Height;
				_scrollBar.Minimum = 0;
				// This gives one SCROLL_FACTOR unit per item. With LargeChange at 800 (eight
				// slots), the highest value a user can reach is Length*100 - 800, which puts the
				// last eight slots in view. For example, 12 items allow values up to 400.
				_scrollBar.Maximum = _SVItems.Length * 100 - 1;
				_scrollBar.LargeChange = 800;
				_scrollBar.Visible = true;
			}
			else
			{
				_scrollBar.Visible = false;
			}
			// create the force buttons
			if (_preferedCtrl != PreferredControl.METER && _preferedCtrl != PreferredControl.LED
				&& _preferedCtrl != PreferredControl.COLORLED)
			{
				_haveForceButtons = true;
				// Nine buttons are shared by all slots through index % 9. A fractional scroll
				// offset shows at most nine slots (first to first + 8), so no two visible slots
				// use the same button.
				_forceButtons = new ForceButton[9];
				for (int i = 0; i <= 8; i++)
				{
					ForceButton forceButton = new ForceButton();
					_forceButtons[i] = forceButton;
					forceButton.Size = new Size(80, 24);
					// The button is parked above the client area until PositionSlotControls moves
					// it into a slot and makes it visible.
					forceButton.Location = new Point(0, -200);
					forceButton.Primary = i;
					forceButton.SeeFocus = true;
					forceButton.CtrlName = "Force" + _ctrlId++;
					forceButton.Cursor = Cursors.Default;
					forceButton.StateVariableItems = _SVItems;
					Controls.Add(forceButton);
				}
			}
			// dynamically determine the offsets of the control groups
			int currentControlOffset = 10;
			int slotSpacing = 100;
			_slots = new ControlSlot[_SVItems.Length];
			for (int i = 0; i < _SVItems.Length; i++)
			{
				ControlSlot slot = new ControlSlot();
				_slots[i] = slot;
				slot._ctrlIdx = i;
				slot._slotOffset = currentControlOffset;
				currentControlOffset += slotSpacing;
			}
			// create the controls only for the visible slots
			_scrollOffset = 0;
			// Only the initially visible slots get controls. The rest are built on demand by
			// scrollBar_Scroll.
			int numVisibleSlots = NOMINAL_SLOTS < _SVItems.Length ? NOMINAL_SLOTS : _SVItems.Length;
			for (int i = 0; i < numVisibleSlots; i++)
			{
				FillSlotControls(_slots[i]);
				AttachSlotControls(_slots[i]);
				PositionSlotControls(_slots[i]);
				AddSlotControls(_slots[i]);
			}
			// remember last visible slot (for scroll handler)
			_firstSlot = 0;
			_lastSlot = NOMINAL_SLOTS - 1;
		}
		/// <summary>
		/// Fills the group of controls for a given slot.
		/// </summary>
		/// <param name="slot">The <see cref="ControlSlot"/> to fill.</param>
		private void FillSlotControls(ControlSlot slot)
		{
			// determine which item we're filling
			int i = slot._ctrlIdx;
			StateVariableItem svItem = _SVItems[i];

			// the position of the new controls
			int xx = 0;
			// create the new controls
			// label is always there and centered
			try
			{
				// The flag stays set for the whole time slot controls are being built. The finally
				// block clears it even when construction throws.
				TeltaNexControl.CreatingControlOnCCPanel = true;
				TeltaNexAnnotation label = new TeltaNexAnnotation();
				label.Location = new Point(xx, 10);
				label.Size = new Size(100,80);
				label.BackColor = Color.Transparent;
				label.Font = _sFont;
				label.ForeColor = Color.WhiteSmoke;
				label.TextAlign = ContentAlignment.MiddleCenter;
				label.TextLines = new string[] { svItem.InfoLabel };
				// If the item has no info label, the column falls back to its 1-based position,
				// for example "3" for index 2.
				if (string.IsNullOrEmpty(label.Text))
					label.Text = (i + 1).ToString();
				label.CtrlName = "Label" + _ctrlId++;
				slot._label = label;
				// the textbox is optional and only used with combo boxes
				int textboxYOffset = 0;
				TeltaNexTextBox textbox = null;
				if (_preferedCtrl == PreferredControl.COMBO)
				{
					textbox = new TeltaNexTextBox();
					textbox.Location = new Point(xx + 10, _ctrlHt + 110);
					textbox.Size = new Size(80, 24);
					textbox.SeeFocus = true;
					textbox.CtrlName = "TextBox" + _ctrlId++;
					textboxYOffset = 30;
				}
				slot._textbox = textbox;
				if (_haveForceButtons)
				{
					// The Y position depends on the control height and on whether a combo textbox
					// sits above the button. X is set later by PositionSlotControls.
					slot._force = _forceButtons[slot._ctrlIdx % 9];
					slot._force.Location = new Point(slot._force.Location.X, _ctrlHt + 125 + textboxYOffset);
				} 
				// create the new control
				TeltaNexSVControl newCtrl = null;
				switch (_preferedCtrl)
				{
					case PreferredControl.FADER:
						newCtrl = CreateFader(xx);
						break;
					case PreferredControl.SPINNER:
						newCtrl = CreateSpinner(xx);
						break;
					case PreferredControl.COMBO:
						newCtrl = CreateComboBox(xx);
						// Discrete value lists are shared only when the calling control is itself
						// discrete.
						if (_callingControl != null && _callingControl is TeltaNexDiscreteControl)
							HookupDiscrete((TeltaNexDiscreteControl)_callingControl, (TeltaNexDiscreteControl)newCtrl);
						break;
					case PreferredControl.MULTI_BUTTON:
						newCtrl = CreateMultiButton(xx);
						break;
					case PreferredControl.ON_OFF:
						newCtrl = CreateOnOff(xx);
						break;
					case PreferredControl.METER:
						newCtrl = CreateMeter(xx);
						break;
					case PreferredControl.LED:
						newCtrl = CreateLED(xx);
						break;
					case PreferredControl.COLORLED:
						newCtrl = CreateColorLED(xx);
						break;
					case PreferredControl.TEXTBOX:
						newCtrl = CreateTextBox(xx);
						break;
					default:
						newCtrl = CreateComboBox(xx);
						break;
				}
				slot._control = newCtrl;
				// attach the format and units string for configurable text for controls:
				// the ValueUnit and Format properties
				if (_callingControl != null && _callingControl is TeltaNexSVControl)
				{
					TeltaNexSVControl svCtrl = (TeltaNexSVControl)_callingControl;
					newCtrl.Format = svCtrl.Format;
					newCtrl.ValueUnit = svCtrl.ValueUnit;
					if (textbox != null)
					{
						textbox.Format = svCtrl.Format;
						textbox.ValueUnit = svCtrl.ValueUnit;
					}
				}
				// for subranged controls, we need to transfer the SVMax and SVMin properties
				if (_callingControl != null && _callingControl is TeltaNexSubrangedControl
					&& newCtrl is TeltaNexSubrangedControl)
				{
					TeltaNexSubrangedControl subCtrl = (TeltaNexSubrangedControl)newCtrl;
					TeltaNexSubrangedControl origMax = (TeltaNexSubrangedControl)_callingControl;
					subCtrl.SVMin = origMax.SVMin;
					subCtrl.SVMax = origMax.SVMax;
					subCtrl.InterfaceType = origMax.InterfaceType;
					subCtrl.Increment = origMax.Increment;
				}
				// for continuous controls the ScaleMode and tick data needs to be passed
				if (_callingControl != null && _callingControl is TeltaNexContinuousControl
					&& newCtrl is TeltaNexContinuousControl)
				{
					TeltaNexContinuousControl dstContCtrl = (TeltaNexContinuousControl)newCtrl;
					TeltaNexContinuousControl srcContCtrl = (TeltaNexContinuousControl)_callingControl;
					// The scale and tick data are copied only for Arbitrary scales; in other modes
					// the new control keeps its own defaults.
					if (srcContCtrl.ScaleMode == CustomScaleMode.Arbitrary)
					{
						dstContCtrl.ScaleMode = srcContCtrl.ScaleMode;
						dstContCtrl.TickData = srcContCtrl.CustomScale.TickData;
						dstContCtrl.TickLabels = srcContCtrl.CustomScale.TickLabels;
					}
				}
				// for range limits, we need to check the SVItems array for maximum and minimum values to use
				// those values to constrain the control range and colors
				if (svItem.SV != null && svItem.Tag != null && svItem.Tag is SVAdjunct
					&& newCtrl is TeltaNexSubrangedControl)
				{
					TeltaNexSubrangedControl subCtrl = (TeltaNexSubrangedControl)newCtrl;
					SVAdjunct svAdjunct = (SVAdjunct)svItem.Tag;
					// if the new maximum limit value is less than the current, then use it
					double newMaxVal = svItem.SV.DeprecatedUnitStringToValue(svAdjunct.maxStr);
					double curMaxVal = svItem.SV.DeprecatedUnitStringToValue(subCtrl.SVMax);
					if (newMaxVal < curMaxVal)
						subCtrl.SVMax = svAdjunct.maxStr;
					// if the new minimum limit value is greater than the current, then use it
					double newMinVal = svItem.SV.DeprecatedUnitStringToValue(svAdjunct.minStr);
					double curMinVal = svItem.SV.DeprecatedUnitStringToValue(subCtrl.SVMin);
					if (newMinVal > curMinVal)
						subCtrl.SVMin = svAdjunct.minStr;
					// get color for force button
					if (slot._force != null)
					{
						slot._force.BackColor = svAdjunct.col;
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				TeltaNexControl.CreatingControlOnCCPanel = false;
			}
		}
		/// <summary>
		/// Attaches the controls in the specified slot.
		/// </summary>
		/// <param name="slot">The <see cref="ControlSlot"/> whoses controls to attach.</param>
		private void AttachSlotControls(ControlSlot slot)
		{
			// the one in the slot position in the SVItems array
			StateVariableItem svItem = _SVItems[slot._ctrlIdx];
			// attach the new control to the svItem
			slot._control.Attach(new StateVariableItem(svItem.OBJ, svItem.svID, 0));
			// transfer any tag from old svItem to new control
			if (svItem.Tag != null)
				slot._control.StateVariableItems[0].Tag = svItem.Tag;
			// if there is a textbox for combo boxes, attach it to the svItem too
			if (slot._textbox != null)
				slot._textbox.Attach(new StateVariableItem(svItem.OBJ, svItem.svID, 0));
			// if there are force buttons
			if (slot._force != null)
			{
				// The shared button is repointed to whichever item now occupies the slot.
				slot._force.Primary = slot._ctrlIdx;
			}
			slot._attached = true;
		}
		/// <summary>
		/// Correctly positions the controls of the specified <see cref="ControlSlot"/>.
		/// </summary>
		/// <param name="slot">The <see cref="ControlSlot"/> whoses controls to position.</param>
		private void PositionSlotControls(ControlSlot slot)
		{
			// _controlOffset is the same horizontal inset the Create method used (xx + N), so the
			// control stays centred in its 100-pixel column after scrolling. All slots use the
			// same control type, so one form-wide value fits every slot.
			slot._control.Location = new Point(slot._slotOffset + _scrollOffset + _controlOffset, slot._control.Location.Y);
			slot._label.Location = new Point(slot._slotOffset + _scrollOffset, slot._label.Location.Y);
			if (slot._textbox != null)
			{
				slot._textbox.Location = new Point(slot._slotOffset + _scrollOffset + 10, slot._textbox.Location.Y);
			}
			if (slot._force != null)
			{
				slot._force.Location = new Point(slot._slotOffset + _scrollOffset + 10, slot._force.Location.Y);
				slot._force.Visible = true;
			}
		}
		/// <summary>
		/// Adds the controls of the specified <see cref="ControlSlot"/> to <see cref="Control.Controls"/> collection.
		/// </summary>
		/// <param name="slot">The <see cref="ControlSlot"/> whoses controls to add.</param>
		private void AddSlotControls(ControlSlot slot)
		{
			Controls.Add(slot._control);
			Controls.Add(slot._label);
			if (slot._textbox != null)
			{
				Controls.Add(slot._textbox);
			}
		}
		/// <summary>
		/// Detaches, disposes and removes all controls in the specified <see cref="ControlSlot"/> from <see cref="Control.Controls"/> collection..
		/// </summary>
		/// <param name="slot">The <see cref="ControlSlot"/> whoses controls to remove.</param>
		private void RemoveSlotControls(ControlSlot slot)
		{
			if (slot._control != null)
			{
				if (Controls.Contains(slot._control))
					Controls.Remove(slot._control);
				slot._control.Detach();
				slot._control.Dispose();
				slot._control = null;
			}
			if (slot._label != null)
			{
				if (Controls.Contains(slot._label))
					Controls.Remove(slot._label);
				slot._label.Dispose();
				slot._label = null;
			}
			if (slot._textbox != null)
			{
				if (Controls.Contains(slot._textbox))
					Controls.Remove(slot._textbox);
				slot._textbox.Detach();
				slot._textbox.Dispose();
				slot._textbox = null;
			}
			// if there are force buttons
			if (slot._force != null)
			{
				// Force buttons are shared between slots, so they are only hidden here. They are
				// disposed once, in OnClosing.
				slot._force.Visible = false;
			}
			slot._attached = false;
		}
		/// <summary>
		/// All controls below here are for constructing the various types of
		/// TeltaNex controls within the simulator table
		/// </summary>
		/// <param name="xx"></param>
		private TeltaNexSVControl CreateFader(int xx)
		{
			TeltaNexSliderV newFader = new TeltaNexSliderV();
			newFader.Location = new Point(xx, 100);
			newFader.Size = new Size(100, _ctrlHt);
			newFader.BackColor = Color.Transparent;
			newFader.Font = _fFont;
			newFader.ChannelStart = 0.15f;
			newFader.ChannelEnd = 0.85f;
			newFader.ChannelCenter = 0.20f;
			newFader.SeeFocus = false;
			newFader.DisplayTicks = true;
			newFader.TickLocation = TickLoc.RightSide;
			newFader.TickLabels = true;
			newFader.TickCount = 6;
			newFader.MajorTickColor = Color.WhiteSmoke;
			newFader.MinorInterval = 2;
			newFader.MinorTickColor = Color.WhiteSmoke;
			newFader.InsideMargin = 0.1f;
			newFader.LabelsInside = false;
			newFader.BumpLocV = BumpLocationV.Center;
			newFader.SeeFocus = true;
			newFader.CtrlName = "Fader" + _ctrlId++;
			_controlOffset = 0;
			return newFader;
		}
		private TeltaNexSVControl CreateSpinner(int xx)
		{
			TeltaNexSpinner newSpinner = new TeltaNexSpinner();
			newSpinner.Location = new Point(xx + 10, 100);
			newSpinner.Size = new Size(80, _ctrlHt);
			newSpinner.SeeFocus = true;
			newSpinner.CtrlName = "Spinner" + _ctrlId++;
			_controlOffset = 10;
			return newSpinner;
		}
		private TeltaNexSVControl CreateComboBox(int xx)
		{
			TeltaNexComboBox newControl = new TeltaNexComboBox();
			newControl.Location = new Point(xx + 10, 100);
			newControl.SeeFocus = true;
			newControl.Size = new Size(80, _ctrlHt);
			newControl.CtrlName = "ComboBox" + _ctrlId++;
			_controlOffset = 10;
			return newControl;
		}
		private TeltaNexSVControl CreateTextBox(int xx)
		{
			TeltaNexTextBox newControl = new TeltaNexTextBox();
			newControl.Location = new Point(xx + 10, 100);
			newControl.Size = new Size(80, _ctrlHt);
			newControl.SeeFocus = true;
			newControl.CtrlName = "TextBox" + _ctrlId++;
			_controlOffset = 10;
			return newControl;
		}
		private void HookupDiscrete(TeltaNexDiscreteControl calling, TeltaNexDiscreteControl newCtrl)
		{
			newCtrl.ValueArray = calling.ValueArray;
		}
		private TeltaNexSVControl CreateMultiButton(int xx)
		{
			TeltaNexBtnList newControl = new TeltaNexBtnList();
			newControl.Location = new Point(xx + 25, 100);
			newControl.Size = new Size(_ctrlHt, _ctrlHt);
			// This cast requires that the popup for multi-buttons was opened from a
			// TeltaNexBtnList. Its state items are copied one by one, so the two controls do not
			// share instances.
			TeltaNexBtnList orgCntl = (TeltaNexBtnList)_callingControl;
			int itemCount = orgCntl.StateIndicationItems.Length;
			newControl.StateIndicationItems = new StateIndicationItem[itemCount];
			for (int i = 0; i < itemCount; i++)
			{
				StateIndicationItem si = new StateIndicationItem(orgCntl.StateIndicationItems[i]);
				newControl.StateIndicationItems.SetValue(si, i);
			}
			newControl.Action = orgCntl.Action;
			newControl.SeeFocus = true;
			newControl.CtrlName = "MultiButton" + _ctrlId++;
			_controlOffset = 25;
			return newControl;
		}
		private TeltaNexSVControl CreateOnOff(int xx)
		{
			TeltaNexOnOffButton newControl = new TeltaNexOnOffButton();
			newControl.Location = new Point(xx + 10, 100);
			newControl.Size = new Size(80, _ctrlHt);
			newControl.SeeFocus = true;
			newControl.CtrlName = "Button" + _ctrlId++;
			_controlOffset = 10;
			// On/off settings come from either kind of calling control. A checkbox supplies only
			// the on and off strings, without state indication items.
			if (_callingControl != null)
			{
				if (_callingControl is TeltaNexOnOffButton)
				{
					TeltaNexOnOffButton oldControl = (TeltaNexOnOffButton)_callingControl;
					newControl.OnValue = oldControl.OnValue;
					newControl.OnStateIndicationItem = new StateIndicationItem(oldControl.OnStateIndicationItem);
					newControl.OffValue = oldControl.OffValue;
					newControl.OffStateIndicationItem = new StateIndicationItem(oldControl.OffStateIndicationItem);
				}
				else if (_callingControl is TeltaNexCheckBox)
				{
					TeltaNexCheckBox oldControl = (TeltaNexCheckBox)_callingControl;
					newControl.OnValue = oldControl.OnString;
					newControl.OffValue = oldControl.OffString;
				}
			}
			return newControl;
		}
		private TeltaNexSVControl CreateMeter(int xx)
		{
			TeltaNexGradMeter newMeter = new TeltaNexGradMeter();
			newMeter.Location = new Point(xx + 40, 100);
			newMeter.Size = new Size(20, _ctrlHt);
			newMeter.CtrlName = "Meter" + _ctrlId++;
			_controlOffset = 40;
			return newMeter;
		}
		private TeltaNexSVControl CreateLED(int xx)
		{
			TeltaNexImgList newLED = new TeltaNexImgList();
			newLED.Location = new Point(xx + 40, 120);
			newLED.Size = new Size(15, 15);
			newLED.CtrlName = "Led" + _ctrlId++;
			_controlOffset = 40;
			// LED ranges and equations are reused only when the calling control is the same LED
			// type.
			TeltaNexImgList origLED = _callingControl as TeltaNexImgList;
			if(origLED != null)
			{
				newLED.MinMaxArray = origLED.MinMaxArray;
				newLED.ValueEquation = origLED.ValueEquation;
			}
			return newLED;
		}
		private TeltaNexSVControl CreateColorLED(int xx)
		{
			TeltaNexLEDColor newLED = new TeltaNexLEDColor();
			newLED.Location = new Point(xx + 40, 120);
			newLED.Size = new Size(15, 15);
			newLED.CtrlName = "Led" + _ctrlId++;
			_controlOffset = 40;
			TeltaNexLEDColor origLED = _callingControl as TeltaNexLEDColor;
			if (origLED != null)
			{
				newLED.MinMaxArray = origLED.MinMaxArray;
				newLED.ValueEquation = origLED.ValueEquation;
			}
			return newLED;
		}

		#region *** initialize form ***
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PopupMVSliders));
			this._scrollBar = new System.Windows.Forms.HScrollBar();
			this.SuspendLayout();
			// 
			// _scrollBar
			// 
			this._scrollBar.Location = new System.Drawing.Point(0, 384);
			this._scrollBar.Name = "_scrollBar";
			this._scrollBar.Size = new System.Drawing.Size(594, 14);
			this._scrollBar.TabIndex = 0;
			this._scrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.scrollBar_Scroll);
			// 
			// PopupMVSliders
			// 
			this.AutoScroll = false;
			this.BackColor = System.Drawing.Color.Silver;
			this.BackgroundImage = global::TELTANEX.VALRIBEX.Controls.Properties.Resources.silver_bg;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(592, 400);
			this.Controls.Add(this._scrollBar);
			this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PopupMVSliders";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Connected Parameters";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PopupMVSliders_HelpRequested);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Catches keypress characters so that we can close the form if escape key is pressed
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// Character 27 is Escape, which arrives here as a key press character.
			if (e.KeyChar == 27) // escape key
			{
				Close();
			}
		}
		protected override void OnClosing(CancelEventArgs e)
		{
			// detaching and disposing the controls is necessary
			// because the controls may have been connected to state variables in the OBJs
			// removing the current controls from form's controls collection and detaching
			foreach (ControlSlot slot in _slots)
			{
				RemoveSlotControls(slot);
			}
			// remove and dispose the force buttons
			if (_forceButtons != null)
			{
				foreach (ForceButton butt in _forceButtons)
				{
					Controls.Remove(butt);
					butt.Detach();
					butt.Dispose();
				}
			}

			base.OnClosing(e);
		}
		/// <summary>
		/// Handles F1 HELP key press by showing the help topic for this form.
		/// </summary>
		public override void ShowHelp()
		{
			base.ShowHelp();
			Help.ShowHelp(this, TeltaNexApplication.HelpNameSpace, "/Mixed_State_Editor.htm");
		}
		private void PopupMVSliders_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			ShowHelp();
		}
		/// <summary>
		/// Scroll values are in pixels, SCROLL_FACTOR per slot. For example, NewValue 250 gives
		/// offset 2.5, so firstSlot is 2 and lastSlot is ceil(2.5 + 7) = 10, with slot 2 drawn
		/// partly off the left edge.
		/// </summary>
		private void scrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			float offsetDouble = e.NewValue / (float)SCROLL_FACTOR;
			// display the first column exactly at the offset (may be partial)
			int firstSlot = (int)offsetDouble;
			// display at most NOMINAL_SLOTS - 1 slots beginning at the first one
			// (the right-most slot would be the one where the cell's right edge
			// is not beyond the form's (visible) client area right edge
			int lastSlot = (int)Math.Ceiling(offsetDouble + NOMINAL_SLOTS - 1);

			SuspendLayout();
			// Slots are only built or torn down when the visible range changes. A scroll inside
			// the same range just repositions the existing controls below.
			if (_firstSlot != firstSlot || _lastSlot != lastSlot)
			{
				// we're scrolling so remember the new SVColumn index
				// and remove any left-hidden columns
				for (int i = _firstSlot; i < firstSlot; i++)
				{
					// Slots that leave the view are disposed rather than hidden, so only about
					// NOMINAL_SLOTS slots hold live, attached controls at any time.
					RemoveSlotControls(_slots[i]);
				}
				// remove any right-hidden columns
				for (int i = _lastSlot; i > lastSlot; i--)
				{
					RemoveSlotControls(_slots[i]);
				}
				// add any newly visible columns
				_firstSlot = firstSlot;
				_lastSlot = lastSlot;
				// Each step is checked on its own, because a slot that stayed in view keeps its
				// controls and must not be filled or attached twice.
				for (int i = firstSlot; i <= lastSlot; i++)
				{
					if (_slots[i]._control == null)
					{
						FillSlotControls(_slots[i]);
					}
					if (!_slots[i]._attached)
					{
						AttachSlotControls(_slots[i]);
					}
					if (!Controls.Contains(_slots[i]._control))
					{
						AddSlotControls(_slots[i]);
					}
				}
			}
			// shift the view to reflect the new value
			_scrollOffset = (int)(-offsetDouble * SCROLL_FACTOR);
			for (int i = _firstSlot; i <= _lastSlot; i++)
			{
				PositionSlotControls(_slots[i]);
			}
			ResumeLayout();
			Refresh();
		}
		[Browsable(false)]
		protected override bool IsDockable { get { return false; } }
	}
}
