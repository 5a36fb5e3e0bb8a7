/*
 * Provides the abstract base control for one curve of a dynamic processor graph. Subclasses supply
 * the threshold, ratio, gain, knee and meter values, the parameter list, and the drawing of the
 * curve and its control points. When the control is placed inside a TeltaNexDynProcessorGraph, it
 * disables and hides itself and leaves the drawing to that graph. Changes to selection or the
 * active state ask the graph to redraw through InvalidateHelper, and state-variable or object
 * changes make the graph reassess its attach mode. The colour and active flag are saved and loaded
 * along with the base properties.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;

using Utilities;

namespace TELTANEX.VALRIBEX.Graphs {
	/// <summary>DynamicProcessorCurve</summary>
	public abstract class TeltaNexDynProcessorCurve : TeltaNexComplexSVControl {

		/// <summary>
		/// OnParentChanged assigns this automatically, and the ParentGraph setter can also assign
		/// it. It stays null while the curve is not hosted, and every use in this class checks for
		/// null first.
		/// </summary>
		protected TeltaNexDynProcessorGraph _parentGraph;
		protected TeltaNexDynChannel _parentChannel;
		protected bool _isSelected;
		protected Color _color;
		protected bool _isValidated;

		[Browsable(false)]
		public abstract void AssignParameters();
		[Browsable(false)]
		public abstract bool HaveParams { get;}

		[Browsable(false)]
		public abstract System.Collections.Generic.List<DynProcessorGraphParams> ParameterList { get; set; }

		#region Public properties for drawing dynamic processor curves
		[Description ("The Dynamic Processor Graph threshold is dB.")]
		[DefaultValue(0)]
		[Category ("Threshold Value"), PropertyOrder(100), DisplayName ("Threshold")]
		public abstract double Threshold { get; set; }

		[PropertyOrder(110)]
		[Category ("Ratio Value")]
		[DefaultValue(10)]
		[DisplayName ("Ratio")]
		[Description ("This Dynamic Processor Graph gain in dB.")]
		public abstract double Ratio { get; set; }

		[Category ("Gain Value")]
		[DefaultValue(0)]
		[PropertyOrder(120), DisplayName ("Gain")]
		[Description ("This Dynamic Processor Graph gain in dB.")]
		public abstract double Gain { get; set; }

		[Description ("The Dynamic Processor Graph knee.")]
		[DefaultValue(0)]
		[Category ("Knee Value"), PropertyOrder(130)]
		[DisplayName ("Knee")]
		public abstract int Knee { get; set; }

		[DefaultValue(0)]
		[Category ("Gain Reduction Meter Value"), PropertyOrder(130)]
		[DisplayName ("Gain Reduction Meter")]
		[Description ("The Dynamic Processor Graph Gain Reduction Meter.")]
		public abstract double GainReductionMeter { get; }

		[Category ("Input Meter Value")]
		[DefaultValue(0)]
		[PropertyOrder(130), DisplayName ("Input Meter")]
		[Description ("The Dynamic Processor Graph Input Meter.")]
		public abstract double InputMeter { get; }

		[Category ("Output Meter Value")]
		[Description ("The Dynamic Processor Graph Output Meter.")]
		[DisplayName ("Output Meter")]
		[PropertyOrder(130)]
		[DefaultValue(0)]
		public abstract double OutputMeter { get; }
		#endregion
		#region Protected drawing functions
		protected abstract void DrawControlPoints (Graphics g);
		protected abstract void DrawCurve (Graphics g);
		#endregion

		public abstract void ResetCurve (bool active, bool selected);

		/// <summary>
		/// Only IsWorthDrawing reads this flag, and nothing in this class changes it, so it stays
		/// true unless a subclass sets it.
		/// </summary>
		protected bool _isVisible = true;
		protected bool _active = true;

		public TeltaNexDynProcessorCurve() {
			// With ResizeRedraw, any size change repaints the control. With
			// SupportsTransparentBackColor, a transparent back colour is accepted.
			SetStyle (
				ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor, true);

			// The control is marked as not selectable, so selecting it cannot give it focus.
			SetStyle (ControlStyles.Selectable, false);
			_controlType = eControlCompatibility.Numeric | eControlCompatibility.Text;
		}

		/// <summary>
		/// The graph and channel references are only released here, not disposed. This happens only
		/// on a managed dispose.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				_parentGraph = null;
				_parentChannel = null;
			}
			base.Dispose (disposing);
		}

		[Browsable(false)]
		public virtual bool IsWorthDrawing { get { return _isVisible; } }

		[Browsable(false)]
		public bool IsSelected {
			get { return _isSelected; } 
			set { 
				// Assigning the same value still triggers a redraw of the parent graph.
				_isSelected = value;
				InvalidateHelper ();
			}
		}

		/// <summary>
		/// Nothing happens when the curve is not hosted in a graph.
		/// </summary>
		protected void InvalidateHelper() {
			if (_parentGraph!=null) {
				_parentGraph.InvalidateEx();
			}
		}

		/// <summary>
		/// This is a plain flag. Unlike IsSelected and Active, setting it does not trigger a
		/// redraw.
		/// </summary>
		public bool IsValidated {
			get { return _isValidated; }
			set { _isValidated = value; }
		}

		/// <summary>
		/// The count comes from the base class's state-variable item collection.
		/// </summary>
		public virtual int SVCount { get { return _StateVariableItems.Count; } }

		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public bool Stale {
			// The getter always reports false and the setter discards its value.
			// DesignerSerializationVisibility.Hidden keeps the designer from serializing it.
			get { return false; }
			set {}
		}

		public virtual bool Active {
			get { return _active; } 
			set { 
				_active = value; 
				InvalidateHelper ();
			}
		}

		[Browsable(false)]
		public TeltaNexDynProcessorGraph ParentGraph {
			get { return _parentGraph; } 
			set { _parentGraph = value; }
		}

		[Browsable(false)]
		public TeltaNexDynChannel ParentChannel {
			get { return _parentChannel; } 
			set { _parentChannel = value; }
		}

		[Browsable(false)]
		public bool ParentGraphInDesignMode {
			// The property returns false when there is no parent graph. Otherwise it reports the
			// graph's own design-mode value.
			get {
				if (_parentGraph == null)
					return false;
				return _parentGraph.ParentGraphInDesignMode;
			}
		}

		#region Overloaded mouse events
		protected override void OnMouseDown (MouseEventArgs e) {
			if (_parentGraph!=null)
				new MouseEventArgs (e.Button, e.Clicks, e.X + _parentGraph.MarginWidthOffset, e.Y + _parentGraph.MarginHeightOffset, 
					e.Delta);
		}

		protected override void OnMouseMove (MouseEventArgs e) {
			if (_parentGraph!=null)
				new MouseEventArgs (e.Button, e.Clicks, e.X + _parentGraph.MarginWidthOffset, e.Y + _parentGraph.MarginHeightOffset, 
					e.Delta);

		}

		protected override void OnMouseUp (MouseEventArgs e) {
			if (_parentGraph!=null)
				new MouseEventArgs (e.Button, e.Clicks, e.X + _parentGraph.MarginWidthOffset, e.Y + _parentGraph.MarginHeightOffset, 
					e.Delta);
		}
		#endregion

		#region Methods for interaction with the mouse
		/// <summary>
		/// By default no point counts as lying on a nub, whatever the latch argument is. A subclass
		/// must override this to become draggable.
		/// </summary>
		public virtual bool PointOnNubs(int x, int y, bool latch) {
			return false;
		}

		public virtual void Drag(int X, int Y) {}
		public virtual void StopDrag() {}

		public virtual void Wheel(int delta) {}

		public virtual void SetTheCursor() {
			Cursor.Current = Cursors.Default;
		}
		#endregion
		#region State variable event handlers
		public override void ObjectChanged(object Sender, Storage.Object obj, ulong type) {
			// The base handling runs first, and only then does the graph reassess its attach mode.
			base.ObjectChanged (Sender, obj, type);
			if (_parentGraph!=null)
				_parentGraph.AssessControlAttachMode ();
		}

		public override void SvChanged(object Sender, StateVariable sv, eSvChangeType type) {
			base.SvChanged (Sender, sv, type);
			// Only a Browse change leads to reassessment. Other change types stop after the base
			// handling.
			if (type==eSvChangeType.Browse) {
				if (_parentGraph!=null)
					_parentGraph.AssessControlAttachMode ();
			}
		}
		#endregion 
		protected override void OnParentChanged (EventArgs e) {
			base.OnParentChanged (e);
			// The type test also fails when Parent is null. When the curve is hosted, it is
			// disabled and hidden so it neither paints nor handles input itself, and the graph is
			// invalidated so it can draw the curve. With any other parent, or none, the curve is
			// enabled and shown, and _parentGraph keeps its previous value.
			if (Parent!=null && Parent is TeltaNexDynProcessorGraph) {
				_parentGraph = (TeltaNexDynProcessorGraph)Parent;
				Enabled = false;
				Visible = false;
				_parentGraph.InvalidateEx ();
			} else {
				Enabled = true;
				Visible = true;
			}
		}

		[Browsable(false)]
		public override ArrayList HiddenProperties {
			get {
				// The names are appended to the list the base property returns, so the base
				// entries stay in place.
				ArrayList  h = base.HiddenProperties;
				h.Add("StateVariableItems");
				h.Add("ControlLocation");
				h.Add("ControlSize");
				h.Add("BackColor");
				h.Add("BackgroundImageInfo");
				h.Add("BackgroundImage");
				h.Add("ToolTipText");
				h.Add("TabIndex");
				h.Add("TabStop");
				h.Add("AccessibleDescription");
				h.Add("AccessibleName");
				h.Add("AccessibleRole");
				h.Add("Cursor");
				h.Add("Font");
				h.Add("RightToLeft");
				h.Add("AllowDrop");
				h.Add("ContextMenu");
				h.Add("Enabled");
				h.Add("ImeMode");
				h.Add("Visible");
				h.Add("DataBindings");
				h.Add("Tag");
				h.Add("DrawGrid");
				h.Add("GridSize");
				h.Add("Locked");
				h.Add("SnapToGrid");
				h.Add("CausesValidation");
				h.Add("Anchor");
				h.Add("AutoScroll");
				h.Add("AutoScrollMargin");
				h.Add("AutoScrollMinSize");
				h.Add("Dock");
				h.Add("DockPadding");
				h.Add("SeeFocus");
				h.Add("ThisSVObject");
				return h;
			}
		}

		[Browsable(false)]
		public override ArrayList FactoryHiddenProperties {
			get { 
				// The factory-hidden list is built the same way: base entries plus this control's
				// additions.
				ArrayList  arrFHP = base.FactoryHiddenProperties;
				arrFHP.Add("BackColor");
				arrFHP.Add("BackgroundImageInfo");
				arrFHP.Add("BackgroundImage");
				arrFHP.Add("StateVariableItems");
				arrFHP.Add("StateVariableItemsInfo");
				arrFHP.Add ("ThisSVObject");
				return arrFHP;
			}
		}
		#region function for save and load settings
		public override void ReadProperties(Hashtable h) {
			base.ReadProperties (h);
			// The keys "Color" and "IsActive" must match the ones WriteProperties uses. The
			// current colour is passed as the second argument to Safe.ToColor.
			_color = Safe.ToColor(h["Color"], _color);
			_active = Safe.ToBool(h["IsActive"]);
		}
		public override void WriteProperties(Hashtable h) {
			base.WriteProperties (h);
			// Hashtable.Add throws an ArgumentException if the key is already present. That would
			// happen if the base method had already written "Color" or "IsActive".
			h.Add("Color", Safe.FromColor(_color));
			// bool.ToString produces "True" or "False", and ReadProperties converts this back
			// through Safe.ToBool.
			h.Add("IsActive", _active.ToString());
		}
		#endregion
	}
}
