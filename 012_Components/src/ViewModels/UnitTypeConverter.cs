/*
 * Lists the unit names of the primary state variable's units set as the only values the property
 * grid accepts.
 */
using System.ComponentModel;
using Foundation;

namespace Components.ViewModels
{
    /// <summary>
    /// Offers the property grid the unit names of the control's primary state variable.
    /// </summary>
    public class UnitTypeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Because the list is exclusive, the grid allows only listed names to be chosen.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var viewModel = context == null ? null : context.Instance as QMultiParameterViewModel;
            if (viewModel == null || viewModel.Primary == null || viewModel.Primary.SV == null)
            {
                // With no context, no view model, or no primary state variable, the list holds a
                // single empty string.
                return new StandardValuesCollection(new[] { string.Empty });
            }
            return new StandardValuesCollection(SvConstants.Conversions.GetNames(viewModel.Primary.SV.UnitsSet));
        }
    }
}
