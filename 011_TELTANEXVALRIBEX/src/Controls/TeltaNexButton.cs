/*
 * A push button. Outside design mode, a click writes OnString to the parameter when it is
 * writeable and OnString is non-empty, then executes each system function in list order. It paints
 * as a standard Windows button, drawn disabled while greyed. The latching variant is an on/off
 * button that differs only in its designer name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A push button: a click sets its parameters to OnString and runs its system functions
    /// (open a panel, ...).
    /// </summary>
    [TeltaNexControl]
    [Description("Button")]
    [ToolboxName("Button")]
    public class TeltaNexButton : TeltaNexSVControl, ISystemFunctionSupport, IDrawFastControl
    {
        private string m_onString = "";
        /// <summary>
        /// This is never null, because the setter swaps null for an empty list, so OnClick can
        /// iterate it without a check.
        /// </summary>
        private List<SystemFunction> m_systemFunctions = new List<SystemFunction>();

        public TeltaNexButton()
        {
            _controlType = eControlCompatibility.Numeric | eControlCompatibility.Text;
            _SupportedMorphTypes = new System.Type[] { typeof(TeltaNexOnOffButton), typeof(TeltaNexMomentaryButton), typeof(TeltaNexCheckBox) };
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            Size = new Size(66, 20);
            HelpLink = "Button.htm";
        }

        public override string HappyClassName
        {
            get { return "Button"; }
        }

        /// <summary>The value the button writes.</summary>
        [Category("\t\t\t\t\t\tParameters")]
        [DisplayName("On Value")]
        [DefaultValue("")]
        public string OnString
        {
            get { return m_onString; }
            // Null is stored as "", and an empty value means a click writes nothing.
            set { m_onString = value ?? ""; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<SystemFunction> SystemFunctions
        {
            get { return m_systemFunctions; }
            set { m_systemFunctions = value ?? new List<SystemFunction>(); }
        }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            if (DesignMode)
                return;
            // An empty OnString or a read-only parameter skips only the write.
            if (IsWriteable && m_onString.Length > 0)
                SVString = m_onString;
            // The system functions run even when the write above was skipped.
            foreach (SystemFunction f in m_systemFunctions)
                f.Execute();
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            // The focus cue is drawn only when SeeFocus is set and the button has focus.
            ButtonRenderer.DrawButton(dc, ClientRectangle, Text, Font, SeeFocus && Focused,
                Greyed ? System.Windows.Forms.VisualStyles.PushButtonState.Disabled : System.Windows.Forms.VisualStyles.PushButtonState.Normal);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }

    /// <summary>An on/off button that stays in the state a press puts it in until pressed again.</summary>
    [TeltaNexControl]
    [Description("Latching Button")]
    [ToolboxName("Latching Button")]
    public class TeltaNexLatchingButton : TeltaNexOnOffButton
    {
        public override string HappyClassName
        {
            get { return "Button - Latching"; }
        }
    }
}
