/*
 * Turns changes of the control's primary state variable into display text, while font size and
 * weight live only in this view model and not in the model. Text stays null until the first change
 * of the primary state variable arrives.
 */
using System.Windows;
using Foundation;
using Foundation.Interfaces;
using Components.ViewModels;

namespace Components
{
    /// <summary>
    /// A text label that shows the value of its primary state variable as text.
    /// </summary>
    public class QTextViewModel : QMultiParameterViewModel
    {
        private string _text;
        /// <summary>
        /// Defaults used until a size or weight is set: 12 and normal weight.
        /// </summary>
        private double _fontSize = 12.0;
        private FontWeight _fontWeight = FontWeights.Normal;

        public QTextViewModel(IQMultiParameterModel model)
            : base(model)
        {
        }

        public virtual string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSize");
            }
        }

        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set
            {
                _fontWeight = value;
                OnPropertyChanged("FontWeight");
            }
        }

        protected override void StateVariableChanged(object sender, IDeviceStateVariable sv, eSvChangeType type)
        {
            base.StateVariableChanged(sender, sv, type);

            // Only a change of the primary's own state variable rewrites Text; changes of any
            // other bound state variable leave it as it was.
            if (Primary != null && Primary.SV != null && ReferenceEquals(sv, Primary.SV))
            {
                // Formatted with the unit the control resolves for this state variable and the
                // pattern "0.##"; setting Text raises its notification, so bound text refreshes.
                Text = sv.GetUnitString(GetUnitType(sv), "0.##", false);
            }
        }
    }
}
