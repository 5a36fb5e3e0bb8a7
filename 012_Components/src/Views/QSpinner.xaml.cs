using System.Windows;
using System.Windows.Controls;

namespace Components.Views
{
    /// <summary>
    /// This is a UserControl that can be templated with any Content.
    /// </summary>
    public partial class QSpinner
    {
        /// <summary>
        /// Defaults Constructor
        /// </summary>
        public QSpinner()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards to the NudgeButton declared in XAML, so it is usable only after
        /// InitializeComponent.
        /// </summary>
        public Style ContainedStyle
        {
            get { return ContainedControl.Style; }
            set { ContainedControl.Style = value; }
        }

        /// <summary>
        /// Throws a NullReferenceException when the NudgeButton's content is not a FrameworkElement
        /// or is unset.
        /// </summary>
        public Style ContentStyle
        {
            get { return (ContainedControl.Content as FrameworkElement).Style; }
            set { (ContainedControl.Content as FrameworkElement).Style = value; }
        }

    }
}
