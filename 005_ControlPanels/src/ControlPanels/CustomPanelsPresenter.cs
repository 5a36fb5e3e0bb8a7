using System;
using System.Windows.Forms;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// Opens custom panels by their FormId and asks where exported panels are written.
    /// </summary>
    public class CustomPanelsPresenter
    {
        private static CustomPanelsPresenter _instance;

        public static CustomPanelsPresenter Instance => _instance ?? (_instance = new CustomPanelsPresenter());

        /// <summary>
        /// Shows the panel through TeltaNexApplication.IDisplayPanel; an unknown panel (null id) is not shown.
        /// </summary>
        public void ActivatePanel(FormId formId)
        {
            if (formId != null && TeltaNexApplication.IDisplayPanel != null)
            {
                TeltaNexApplication.IDisplayPanel.DisplayPanel(formId);
            }
        }

        /// <summary>
        /// The .panel file chosen for an export; null when the user cancels.
        /// </summary>
        public string ChooseExportFileName()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.DefaultExt = "panel";
                dlg.Filter = String.Format("{0} Panel|*.panel", TeltaNexApplication.AppName);
                dlg.OverwritePrompt = true;
                return dlg.ShowDialog() == DialogResult.OK ? dlg.FileName : null;
            }
        }
    }
}
