/*
 * A numeric spinner whose text box, on mouse release, opens a modal on-screen keypad seeded with
 * the current text, the unit and the integer-only setting. If the keypad is confirmed, its value
 * replaces the text and the base spinner's DetermineInternalValue processes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Controls;

namespace PMComponents.Controls
{
    public class NumericSpinnerWithScreenPad : NumericSpinner
    {
        static NumericSpinnerWithScreenPad()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericSpinnerWithScreenPad), new FrameworkPropertyMetadata(typeof(NumericSpinnerWithScreenPad)));
        }

        public override void TextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null)
            {
                // The binding expression is read before the text is replaced, and then handed to
                // DetermineInternalValue.
                BindingExpression bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);

                // The keypad offers a sign toggle only when Minimum is below zero. For example, a
                // range starting at -10 allows negatives, and one starting at 0 does not.
                var osk = new OnScreenKeypad(null, textBox.Text, ValueUnit, true, IsInteger) { IsPosNegEnabled = (Minimum < 0) };
                if (osk.ShowDialog().Value)
                {
                    textBox.Text = osk.Value;
                    DetermineInternalValue(bindingExpression);
                }
            }
        }
    }
}
