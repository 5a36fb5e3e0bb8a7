/*
 * Places a grid holding a combo box on a canvas at a rectangle the caller supplies, and shows a
 * circuit container control inside it. The caller's show and hide texts become the two combo
 * items. The control is kept in the combo's Tag, and Dispose later reads it back from there to
 * dispose it. The popup opens downward for containers stacked on the end and to the right
 * otherwise. Select and Unselect do nothing.
 */
using TELTANEX.VALRIBEX.Storage;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PMComponents
{
    /// <summary>
    /// Interaction logic for CircuitPopupComboBox.xaml
    /// </summary>
    public partial class CircuitPopupComboBox : Grid, ISimpleSelectable, IDisposable
    {
        #region Constructors
        public CircuitPopupComboBox(Rect rect, CircuitContainerControl control, string showText, string hideText, CircuitableGriddedNodeCollection container)
        {
            Container = container;

            // A null container is handled like one not stacked on end, so its popup opens to the
            // right.
            if (container != null && container.IsStackedOnEnd)
            {
                PopupPlacement = PlacementMode.Bottom;
            }
            else
            {
                PopupPlacement = PlacementMode.Right;
            }
            
            // Designer components
            this.InitializeComponent();


            // Content overrides for the combo box
            ShowTextItem.Content = showText;
            HideTextItem.Content = hideText;

            // Cache the circuit container for selection changed
            Combo.Tag = control;

            // design surface places the combo box
            this.Width = rect.Width;
            this.Height = rect.Height;

            // These attached properties only affect layout when the grid's parent is a Canvas.
            Canvas.SetLeft(this, rect.X);
            Canvas.SetTop(this,  rect.Y);

            // Width and Height of child adjust to the width and height of the grid
            control.Width  = double.NaN;
            control.Height = double.NaN;
        }
        #endregion // Constructors

        #region Methods
        public void Dispose()
        {
            // If Tag holds anything other than a CircuitContainerControl, nothing is disposed.
            CircuitContainerControl control = Combo.Tag as CircuitContainerControl;

            if (control != null)
            {
                control.Dispose();
            }
        }
        #endregion // Methods

        #region Properties
        public CircuitableGriddedNodeCollection Container { get; private set; }

        public PlacementMode PopupPlacement { get; private set; }
        #endregion // Properties

        #region ISimpleSelectable
        public void Select()
        {
        }

        public void Unselect()
        {
        }
        #endregion // ISimpleSelectable

        private void _combo_DropDownOpened(object sender, EventArgs e)
        {
            this.Combo.IsDropDownOpen = true;
        }
    }
}
