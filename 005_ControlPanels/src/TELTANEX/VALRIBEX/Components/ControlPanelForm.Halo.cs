/*
 * Marks which state-variable controls in a control tree reference any state variable in a given
 * list, by walking the tree depth-first and setting each such control's halo flag, then asking it
 * to repaint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Forms;

using Caliburn.Micro;

using Foundation;
using Foundation.Events;
using Foundation.Interfaces;

using TELTANEX.VALRIBEX.Components.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;



using MenuItem = System.Windows.Controls.MenuItem;
using UserControl = System.Windows.Controls.UserControl;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;

namespace TELTANEX.VALRIBEX.Components
{
    public partial class ControlPanelForm : LegacyScreen, ISupportMenu, IUndoControl, ISupportLayout<Point>, IHandle<SelectionEvent>, IHavePanelPresets
    {
        private void TurnOnHaloForControlsContainingSVs(Control control, List<StateVariable> svList)
        {
            var sv = control as TeltaNexSVControl;
            if (sv != null)
            {
                // The flag is assigned, not just set, so a control with no matching variable loses
                // an earlier halo. For example, items referencing A and B with list [B] give true.
                sv.DrawControlHalo = sv.StateVariableItems.Any(svi => svList.Contains(svi.SV));
                // Queues a repaint so the new halo state is drawn.
                sv.Invalidate();
            }
            // Descends even into matching controls, so nested state-variable controls are updated
            // as well.
            foreach (Control child in control.Controls)
            {
                TurnOnHaloForControlsContainingSVs(child, svList);
            }
        }
    }
}
