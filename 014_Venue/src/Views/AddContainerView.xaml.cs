using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Venue.Views
{
    /// <summary>
    /// AddContainerView.xaml is a UI for adding storage containers in the Venue tree.
    /// </summary>
    public partial class AddContainerView
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public AddContainerView()
        {
            InitializeComponent();
            // This binds the standard close command to this window so that a close button using
            // SystemCommands.CloseWindowCommand actually closes it.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Callback for closing the window.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="e"></param>
        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        #endregion // Methods
    }
}
