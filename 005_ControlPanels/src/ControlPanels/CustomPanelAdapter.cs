/*
 * Wraps a TeltaNexFormBase so callers can reach the form as an object and check whether it is a
 * user-editable custom panel.
 */
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;

namespace ControlPanels
{
    public class CustomPanelAdapter : ICustomPanelAdapter
    {
        TeltaNexFormBase _form = null;

        public CustomPanelAdapter(TeltaNexFormBase form)
        {
            _form = form;
        }

        public bool IsUserMadeCustomPanel
        {
            get
            {
                CustomControlPanel ccp = _form as CustomControlPanel;
                // True only for a CustomControlPanel that is not flagged uneditable; room panels
                // and other forms give false.
                return ccp != null && !ccp.IsUneditablePanel;
            }
        }

        public object AdaptedPanel
        {
            get
            {
                return _form;
            }
        }
    }
}
