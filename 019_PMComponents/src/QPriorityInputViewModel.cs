/*
 * Shortens the priority text supplied by the base text view model for display, while values
 * written to Text pass through unchanged.
 */
using Components;
using Foundation;
using Foundation.Interfaces;

namespace PMComponents
{
    public class QPriorityInputViewModel : QTextViewModel
    {
        public QPriorityInputViewModel(IQMultiParameterModel model)
            : base(model)
        {
            
        }
        
        public override string Text
        {
            get
            {
                // High becomes Hi and Medium becomes Med, Low stays Low, and any other value,
                // including null, is shown as an empty string.
                switch (base.Text)
                {
                    case "High":
                        return "Hi";
                    case "Medium":
                        return "Med";
                    case "Low":
                        return "Low";
                    default:
                        return "";
                }
            }
            set
            {
                base.Text = value;
            }
        }
    }
}
