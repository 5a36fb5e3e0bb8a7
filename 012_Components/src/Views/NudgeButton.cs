using System.Windows;
using System.Windows.Controls.Primitives;
using TELTANEX.VALRIBEX.Controls;

namespace Components.Views
{
    /// <summary>
    /// A repeating button that nudges the sub-ranged control in its data context. Its increase and
    /// decrease commands get the button as parameter and call <see cref="IncrementValue"/> with
    /// plus or minus <see cref="IncrementAmount"/>.
    /// </summary>
    public class NudgeButton : RepeatButton
    {
        public static readonly DependencyProperty IncrementAmountProperty =
            DependencyProperty.Register("IncrementAmount", typeof(double), typeof(NudgeButton), new PropertyMetadata(5.0));

        public double IncrementAmount
        {
            get { return (double)GetValue(IncrementAmountProperty); }
            set { SetValue(IncrementAmountProperty, value); }
        }

        /// <summary>
        /// Moves the control by the amount as its interface type reads it: in units of the primary
        /// state variable (Value), as the variable's own bump step (Bump), or as a percentage of
        /// the range (Position, Percent).
        /// </summary>
        public void IncrementValue(double amount)
        {
            var viewModel = DataContext as QSubrangedViewModel;
            if (viewModel == null)
                return;

            var sv = viewModel.Primary != null ? viewModel.Primary.SV : null;
            switch (viewModel.InterfaceType)
            {
                case BumpInterface.Value:
                    if (sv != null)
                        viewModel.Position = sv.UnitValToPos(sv.UnitValue + amount);
                    break;
                case BumpInterface.Bump:
                    if (sv != null)
                        viewModel.Position = sv.UnitValToPos(sv.UnitBumpToUnitValue(amount));
                    break;
                default:
                    viewModel.Position += amount / 100.0;
                    break;
            }
        }
    }
}
