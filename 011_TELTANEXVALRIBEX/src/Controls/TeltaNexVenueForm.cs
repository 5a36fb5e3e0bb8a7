/*
 * A TeltaNexFormBase subclass whose constructor only creates an empty component container, adding
 * no controls of its own.
 */
using TELTANEX.VALRIBEX.Controls;
using System.ComponentModel;

namespace TELTANEX.VALRIBEX.Controls
{
    public class TeltaNexVenueForm : TeltaNexFormBase
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        public TeltaNexVenueForm()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
            //
            // TeltaNexVenueForm
            //
            this.components = new System.ComponentModel.Container();
        }
    }
}
