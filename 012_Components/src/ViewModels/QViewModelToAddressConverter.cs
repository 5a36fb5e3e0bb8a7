using System;
using System.ComponentModel;
using System.Globalization;

namespace Components.ViewModels
{
    /// <summary>
    /// Summarises the parameters attached to a control for the property grid as the first
    /// parameter's address and the count, e.g. "1.0.3.0 (Count : 2)".
    /// </summary>
    public class QViewModelToAddressConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var viewModel = value as QMultiParameterViewModel;
            if (viewModel == null)
            {
                return value == null ? String.Empty : value.ToString();
            }
            if (viewModel.StateVariableItems.Count == 0)
            {
                return "None Assigned";
            }
            return String.Format("{0} (Count : {1})", viewModel.Primary.ObjectAddrStr, viewModel.StateVariableItems.Count);
        }
    }
}
