using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using Components.Interfaces;
using Components.Views;

namespace Components.ViewModels
{
    /// <summary>
    /// Property-grid editor that opens a modal dialog to edit the discrete items of the selected
    /// object.
    /// </summary>
    public class DiscreteItemsEditor : UITypeEditor
    {
        // Indicates whether the UITypeEditor provides a form-based (modal) dialog,
        // drop down dialog, or no UI outside of the properties window.
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        // Displays the data-entry UI to edit the value of the object.
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)  // the object to be edited
        {            
            // The dialog edits the collection in place through the instance; the incoming value is
            // returned unchanged, so the grid sees no new value assigned.
            IDiscreteItemCollection colObj = context.Instance as IDiscreteItemCollection;
            // colObj is null when the instance does not implement IDiscreteItemCollection, and
            // that null is passed to the dialog as-is.
            NewDiscreteEditor editor = new NewDiscreteEditor(colObj);
            editor.ShowDialog();
            return value;
        }

    }
}
