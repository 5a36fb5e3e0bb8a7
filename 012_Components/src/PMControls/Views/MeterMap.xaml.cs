/*
 * Code-behind that loads the view's markup when constructed and hands callers the Grid held in
 * _grid through the read-only Container property, so they can add children to it.
 */
using System.Windows;
using System.Windows.Controls;
using Components.ViewModels;
using System.ComponentModel;
using PMControls;

namespace PMControls.Views
{
    public partial class QMeterMap
    {
        #region Constructors

        /// <summary>
        /// Defaults Constructor
        /// </summary>
        public QMeterMap()
        {
            InitializeComponent();
        }

        #endregion 

        #region Properties

        public Grid Container
        {
            get
            {
                return _grid;
            }
        }

        #endregion

    }
}
