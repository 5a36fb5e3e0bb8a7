/*
 * Backs a numeric keypad dialog. Each click either appends a digit to the typed value, clears it,
 * commits it or restores the text the keypad opened with, and then refocuses the view's text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Venue.Views;

namespace Venue.ViewModels
{
    public class OnScreenKeypadViewModel : Screen
    {
        public string Value { get; set; }

        private string _lastValue;
        private string _numericTextBoxValue;
        private string _clickedButton;
        /// <summary>
        /// Counts the digits typed since opening or the last Clear, and is also used as the text
        /// box caret position.
        /// </summary>
        private int _keypadCaretIndex;

        public OnScreenKeypadViewModel(string text)
        {
            Value = text;
            _numericTextBoxValue = text;
        }
       
        public void ButtonClicked(object sender, RoutedEventArgs e)
        {
            var clicked = sender as Button;

            if (clicked == null) { return; }
            
            _clickedButton = clicked.Content.ToString();
            
            int testForNumeric;

            var isValueNumeric = Int32.TryParse(_clickedButton, out testForNumeric);

            if (isValueNumeric)
            {
                _keypadCaretIndex++;
                // The first digit replaces _lastValue and later digits append to it. Pressing 4
                // then 2 gives "4" and then "42".
                _lastValue = (_keypadCaretIndex <= 1) ? _lastValue = _clickedButton : _lastValue += _clickedButton;
                Value = _lastValue;
                NotifyOfPropertyChange("Value");
            }

            switch (_clickedButton)
            {
                case "Clear":
                    _keypadCaretIndex = 0;
                    Value = String.Empty;
                    NotifyOfPropertyChange("Value");
                    break;
                case "Enter":
                    Value = _lastValue;
                    break;
                case "Esc":
                    // Esc restores the text passed to the constructor.
                    Value = _numericTextBoxValue;
                    break;
                default:
                    break;
            }

            var view = GetView() as OnScreenKeypadView;

            if (view != null)
            {
                view.textBox.Focus();
                view.textBox.CaretIndex = _keypadCaretIndex;
            }
        }

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);

            var keypadView = view as OnScreenKeypadView;

            if (keypadView != null)
            {
                // The view is shown as a modal dialog as soon as it is attached.
                keypadView.ShowDialog();
                keypadView.textBox.SelectAll();
            }
        }
    }
}
