namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Designer of the container widgets (panels): children can be dropped in them, and the
    /// properties the panel lists as hidden stay out of the property grid.
    /// </summary>
    public class TeltaNexContainerDesigner : ParentControlDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            base.PostFilterProperties(properties);
            TeltaNexBaseDesigner.RemoveHidden(Control, properties);
        }
    }

    /// <summary>Shows a panel in the property grid by its control type and name.</summary>
    public class PanelInfoConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var info = value as IControlInfo;
            if (destinationType == typeof(string) && info != null)
                return value.GetType().Name + " " + info.CtrlName;
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
