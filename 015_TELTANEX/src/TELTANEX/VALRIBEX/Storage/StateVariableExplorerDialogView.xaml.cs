using System.Windows;

namespace TELTANEX.VALRIBEX.Storage
{
   /// <summary>
   /// Interaction logic for StateVariableExplorerDialogView.xaml
   /// </summary>
   public partial class StateVariableExplorerDialogView
   {
      /// <summary>
      /// Loads the XAML, which binds a text block to the view model's Content.
      /// </summary>
      public StateVariableExplorerDialogView()
      {
         InitializeComponent();
      }
   }
}
