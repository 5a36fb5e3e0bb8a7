namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections;
    using System.Windows.Forms.Design;
    using Foundation.Interfaces;

    /// <summary>
    /// Designer of the panel widgets: hides the properties the control lists as hidden, and keeps
    /// a locked control from being moved or resized.
    /// </summary>
    public class TeltaNexBaseDesigner : ControlDesigner
    {
        /// <summary>Set while the control is selected and unlocked, so its handles can be dragged.</summary>
        protected bool EditMode { get; set; }

        protected override void PostFilterProperties(IDictionary properties)
        {
            base.PostFilterProperties(properties);
            RemoveHidden(Control, properties);
        }

        /// <summary>Takes the properties the control lists as hidden out of the designer's list.</summary>
        internal static void RemoveHidden(object control, IDictionary properties)
        {
            var hider = control as IHiddenProperties;
            if (hider == null)
                return;
            foreach (string name in hider.HiddenProperties)
                properties.Remove(name);
        }

        public override SelectionRules SelectionRules
        {
            get
            {
                var ctrl = Control as TeltaNexControl;
                if (ctrl != null && ctrl.TeltaNexLocked)
                    return SelectionRules.Locked;
                return base.SelectionRules;
            }
        }
    }
}
