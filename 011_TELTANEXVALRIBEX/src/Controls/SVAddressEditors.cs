namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Controls.ViewModels;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>
    /// Base of the property-grid editors of a widget's Addresses: the parameter address editor
    /// over the widget's items; on OK the widget takes the new items and the venue is marked
    /// changed. The widgets' editors put the change on the designer's undo list; the graphs',
    /// whose channels undo cannot rebuild, do not.
    /// </summary>
    public abstract class SVAddressEditorBase : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var control = value as TeltaNexSVControl;
            if (control != null)
                Edit(control);
            return value;
        }

        protected abstract bool Edit(TeltaNexSVControl control);

        /// <summary>Whether the user changed the addresses; apply gives the control the new items.</summary>
        protected static bool EditAddresses(TeltaNexSVControl control, Action<List<StateVariableItem>> apply, bool withUndo)
        {
            StateVariableItem[] old = control.StateVariableItems;
            var viewModel = new ParameterAddressEditorViewModel(old, control);
            ServiceLocator.Instance.GetService<IWindowGovernor>().ShowDialog(viewModel, null, ParameterAddressEditorViewModel.DialogOptions());
            if (viewModel.WasCancelled)
                return false;
            apply(new List<StateVariableItem>(viewModel.Result));
            var host = withUndo ? control.Container as IDesignerHost : null;
            var undo = host == null ? null : host.GetService(typeof(IUndoControl)) as IUndoControl;
            if (undo != null)
                undo.CreatePropertyChangedAction(control, "StateVariableItems", old, control.StateVariableItems);
            TeltaNexStorage.IsDirty = true;
            return true;
        }
    }

    /// <summary>The Addresses editor of a multi-value fader.</summary>
    public class SVEleEditor : SVAddressEditorBase
    {
        public static bool DisplayMVSEditorWithUndo(TeltaNexMVSlider slider)
        {
            return EditAddresses(slider, slider.Attach, true);
        }

        protected override bool Edit(TeltaNexSVControl control)
        {
            return DisplayMVSEditorWithUndo((TeltaNexMVSlider)control);
        }
    }

    /// <summary>The Addresses editor of a rotary encoder (its rotary and meter parameter pairs).</summary>
    public class RotaryEncoderEditor : SVAddressEditorBase
    {
        public static bool DisplayRotaryEditorWithUndo(TeltaNexRotaryEncoder encoder)
        {
            return EditAddresses(encoder, encoder.Attach, true);
        }

        protected override bool Edit(TeltaNexSVControl control)
        {
            return DisplayRotaryEditorWithUndo((TeltaNexRotaryEncoder)control);
        }
    }
}
