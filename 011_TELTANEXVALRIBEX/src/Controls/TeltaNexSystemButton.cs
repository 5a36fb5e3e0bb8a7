/*
 * Two controls tied to no parameter. One is a push button that flips its own on state and runs its
 * list of system functions on each click outside the designer. The other is a round indicator
 * whose lit state is set from outside and drawn in one of two colours. Each draws itself through
 * DrawFast, whether called from OnPaint or from Draw. The setters of On, Lit and the two colours
 * repaint through InvalidateEx.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// An on/off button tied to no parameter: each press toggles it and runs its system
    /// functions (open a panel, ...).
    /// </summary>
    [TeltaNexControl]
    [Description("System Button")]
    [ToolboxName("System Button")]
    public class TeltaNexOnOffSystemButton : TeltaNexControl, ISystemFunctionSupport, IDrawFastControl
    {
        /// <summary>
        /// Changed only by a click or by the On setter; it decides whether the button is drawn
        /// pressed.
        /// </summary>
        private bool m_on;
        private List<SystemFunction> m_systemFunctions = new List<SystemFunction>();

        public TeltaNexOnOffSystemButton()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            Size = new Size(66, 20);
            HelpLink = "SystemButton.htm";
        }

        public override string HappyClassName
        {
            get { return "Button - System Functions"; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool On
        {
            get { return m_on; }
            set
            {
                m_on = value;
                InvalidateEx();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<SystemFunction> SystemFunctions
        {
            get { return m_systemFunctions; }
            // Null becomes an empty list, so OnClick can loop without a check.
            set { m_systemFunctions = value ?? new List<SystemFunction>(); }
        }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            // In the designer a click neither toggles the button nor runs any function.
            if (DesignMode)
                return;
            // The state flips before the functions run, so a function that reads On sees the new
            // value.
            On = !m_on;
            // Functions run in list order; an exception from one stops the ones after it.
            foreach (SystemFunction f in m_systemFunctions)
                f.Execute();
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            // The button is drawn with the system renderer and never shows focus; the pressed look
            // means on.
            ButtonRenderer.DrawButton(dc, ClientRectangle, Text, Font, false,
                m_on ? System.Windows.Forms.VisualStyles.PushButtonState.Pressed : System.Windows.Forms.VisualStyles.PushButtonState.Normal);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }

    /// <summary>An LED tied to no parameter: the system function it is linked to sets it lit or dark.</summary>
    [TeltaNexControl]
    [Description("System Indicator")]
    [ToolboxName("System Indicator")]
    public class TeltaNexSystemLed : TeltaNexControl, IDrawFastControl
    {
        private bool m_lit;
        private Color m_onColor = Color.Lime;
        private Color m_offColor = Color.DarkGreen;

        public TeltaNexSystemLed()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            // Setting a transparent colour needs the SupportsTransparentBackColor style set on the
            // line above; without it WinForms throws.
            BackColor = Color.Transparent;
            Size = new Size(16, 16);
            HelpLink = "SystemIndicator.htm";
        }

        public override string HappyClassName
        {
            get { return "LED - System Indicator"; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Lit
        {
            get { return m_lit; }
            set
            {
                m_lit = value;
                InvalidateEx();
            }
        }

        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("On Color")]
        public Color OnColor
        {
            get { return m_onColor; }
            set
            {
                m_onColor = value;
                InvalidateEx();
            }
        }

        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Off Color")]
        public Color OffColor
        {
            get { return m_offColor; }
            set
            {
                m_offColor = value;
                InvalidateEx();
            }
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            // The ellipse is one pixel smaller than the control so its right and bottom edges are
            // not clipped; on 16x16 it spans 0 to 15.
            using (var brush = new SolidBrush(m_lit ? m_onColor : m_offColor))
                dc.FillEllipse(brush, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }
}
