using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Media;

namespace Foundation
{
    /// <summary>
    /// Which colors a color property offers in the property grid: solid colors only, or the
    /// complete choice.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColorEditorTypeAttribute : Attribute
    {
        public enum EditorTypes
        {
            SolidColorBrush,
            COMPLETE,
        }

        public ColorEditorTypeAttribute(EditorTypes editorType)
        {
            EditorType = editorType;
        }

        public EditorTypes EditorType { get; private set; }
    }

    /// <summary>
    /// Property grid editor of a brush property: picks a color in the color dialog and gives a
    /// solid brush of it, keeping the brush's transparency. With ColorEditorType COMPLETE the
    /// dialog opens with its custom color part.
    /// </summary>
    public class ColorEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var current = value is SolidColorBrush ? ((SolidColorBrush)value).Color : Colors.Black;
            var editorType = context == null || context.PropertyDescriptor == null ? null
                : context.PropertyDescriptor.Attributes[typeof(ColorEditorTypeAttribute)] as ColorEditorTypeAttribute;

            using (var dialog = new ColorDialog())
            {
                dialog.Color = System.Drawing.Color.FromArgb(current.R, current.G, current.B);
                dialog.FullOpen = editorType != null && editorType.EditorType == ColorEditorTypeAttribute.EditorTypes.COMPLETE;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return value;
                var brush = new SolidColorBrush(Color.FromArgb(current.A, dialog.Color.R, dialog.Color.G, dialog.Color.B));
                brush.Freeze();
                return brush;
            }
        }
    }
}
