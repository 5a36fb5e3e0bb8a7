using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
	#region CustomScaleEditor
	/// <summary>
	/// Provides a modal form for editing TeltaNexSliderH scale values.
	/// </summary>
	public class CustomScaleEditor : UITypeEditor
	{
		private IWindowsFormsEditorService edSrv = null; //this service is used to close the editor form

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			// context.Instance is an array when several controls are selected at once.
			if (context.Instance is Array)
				return UITypeEditorEditStyle.None; //disable this editor when multiple controls are selected
			else
				return UITypeEditorEditStyle.Modal; //any other case use the modal version of this editor since it is a form
		}

		/// <summary>
		/// EditValue is called only when editor style is Modal
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The control is edited in place, so the same reference is returned whether or not
			// anything changed.
			if (context != null && provider != null && value != null)
			{
				//
				// Get service instance for editor form service
				//
				edSrv = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (edSrv == null) return value;

				EditValueBody(value, edSrv);
			}
			return value;
		}

		/// <summary>
		/// Walks up the parent chain. A CustomControlPanel ends the search with false even if a
		/// TeltaNexWidgetPanel lies further up.
		/// </summary>
		bool IsParentWidgetPanel(Control control)
		{
			if (control.Parent == null)
			{
				return false;
			}
			if (control.Parent is TeltaNexWidgetPanel)
			{
				return true;
			}
			else if (control.Parent is CustomControlPanel)
			{
				return false;
			}
			else
			{
				if (IsParentWidgetPanel(control.Parent)) return true;
			}

			return false;
		}

		public void EditValueBody(object value, IWindowsFormsEditorService edSrv) 
		{
			// value must be both a TeltaNexSVControl and an ICustomScale; either cast throws
			// otherwise.
			TeltaNexSVControl C = (TeltaNexSVControl)value;
			ICustomScale _value = (ICustomScale)value;
			if (C.InDevStudioMode)
			{
                Dialog<Answer> d = new Dialog<Answer>(DialogType.ISSUE, "CustomScale not available in DevStudio mode", "Use the StateVariable UnitTics to define ticks", Answer.OK);
            }
			else
			{
				StateVariable S = C.GetPrimarySV();
				if (IsParentWidgetPanel(C)) 
				{
					StringBuilder sb = new StringBuilder("Modification to the Custom Ticks for ");
					sb.Append(C.Name);
					sb.Append(" is not allowed while the control is in a Widget Panel.");
                    Dialog<Answer> d = new Dialog<Answer>(DialogType.ISSUE, "Custom Tick Assignment", sb.ToString(), Answer.OK);
				}
				else if (S == null)
				{
                    Dialog<Answer> d = new Dialog<Answer>(DialogType.ISSUE, "Parameter", "Must set parameter first.", Answer.OK);
                }
				else
				{
					ScaleEditorForm f = new ScaleEditorForm();
					f.StartPosition = FormStartPosition.CenterParent; // modified to center form on parent form
					f.ScaleMode = _value.ScaleMode;
					f.DefaultSV = S;
					f.DefaultUnit = C.SVUnits; 
					f.DefaultFormat = C.Format;
					// The limits come from the control's SVMin/SVMax strings, converted through
					// the primary state variable.
					f.MinValue = (S).DeprecatedUnitStringToValue(_value.SVMin);
					f.MaxValue = (S).DeprecatedUnitStringToValue(_value.SVMax);
					f.DefaultValues = _value.DefaultTickData;
					// Captured before the dialog opens so the undo action can restore the ticks as
					// they were.
					TickData[] oldValue = _value.TickData;
					// For any other mode the form gets no working values and only DefaultValues.
					if ((_value.ScaleMode == CustomScaleMode.RealValues) || (_value.ScaleMode == CustomScaleMode.Arbitrary))
					{
						f.WorkingValues = oldValue;
					}

					DialogResult dr = DialogResult.Cancel;

					// EditValue always supplies edSrv; the fallback serves direct callers that
					// pass null.
					if (edSrv != null) dr = edSrv.ShowDialog(f);
					else dr = f.ShowDialog();

					// On Cancel the control, its tick data and the dirty flag stay untouched.
					if (dr == DialogResult.OK)
					{
						_value.ScaleMode = f.ScaleMode;
						// Custom tick data is kept only for the two custom modes; any other mode
						// resets it to the defaults.
						if ((_value.ScaleMode == CustomScaleMode.RealValues) || (_value.ScaleMode == CustomScaleMode.Arbitrary))
						{
							_value.TickData = f.WorkingValues;
						}
						else
						{
							_value.TickData =  _value.DefaultTickData;
						}

						if (!C.InDevStudioMode)
						{
							// Assumes the control's container is an IDesignerHost that provides
							// IUndoControl.
							IDesignerHost host = (IDesignerHost)C.Container;
                            IUndoControl undoManager = (IUndoControl)host.GetService(typeof(IUndoControl));
                            //Undo/Redo
                            undoManager.CreatePropertyChangedAction(C, "TickData", oldValue, _value.TickData);

							TeltaNexStorage.IsDirty = true;
						}
					}
				}
			}
		}
	}
	#endregion
}
