/*
 * Two controls for presets. The trigger LED keeps a logic statement, which is written to and read
 * back from the panel file as a LogicStatement block of complex properties alongside the base's
 * blocks. It paints its on colour while the statement is enabled and has fired, and its off colour
 * otherwise. The preset bar hosts a number box and Store and Recall buttons. Each click finds the
 * panel the bar sits on at that moment and stores or recalls the preset with that number.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// An LED that recalls a preset by a logic rule on its parameters (set up in the preset
    /// trigger wizard); it is lit while its rule has fired.
    /// </summary>
    [TeltaNexControl]
    [Description("Preset Trigger")]
    [ToolboxName("Preset Trigger")]
    public class TeltaNexPresetTrigger : TeltaNexLEDBase, IPresetTriggerLogicSupport, IDrawFastControl
    {
        private string m_triggerName = "";
        private LogicStatement m_statement;
        private Color m_onColor = Color.Lime;
        private Color m_offColor = Color.DarkGreen;

        public TeltaNexPresetTrigger()
        {
            _controlType = eControlCompatibility.ALL;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Size = new Size(16, 16);
            HelpLink = "PresetTrigger.htm";
        }

        public override string HappyClassName
        {
            get { return "LED - Preset Trigger"; }
        }

        /// <summary>The name the trigger shows in its tool tip; empty for none.</summary>
        [Category("\t\t\t\t\t\tParameters")]
        [DisplayName("Trigger Name")]
        [DefaultValue("")]
        public string TriggerName
        {
            get { return m_triggerName; }
            // Null is stored as empty, so the getter never returns null.
            set { m_triggerName = value ?? ""; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LogicStatement Statement
        {
            get { return m_statement; }
            set
            {
                // Repaints because the lit state is read from the statement at each paint.
                m_statement = value;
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

        /// <summary>The trigger's rule, with the parameters it watches.</summary>
        public override void WriteComplexProperties(XmlTextWriter w)
        {
            // Without a statement nothing is written for it, so loading such a file leaves
            // Statement null and the LED unlit.
            if (m_statement != null)
            {
                w.WriteStartElement("ComplexProperties");
                w.WriteAttributeString("Tag", "LogicStatement");
                m_statement.ToXML(w, true);
                w.WriteEndElement();
            }
            // The base then writes its own block, the bound parameters, so one control writes two
            // blocks told apart by their Tag attribute.
            base.WriteComplexProperties(w);
        }

        public override void ReadComplexProperties(XmlTextReader r, string tag)
        {
            if (tag == "LogicStatement")
            {
                // The block's subtree is loaded whole and its LogicStatementObject child is taken
                // out. That child is then written back to text, so the statement can read it with
                // a fresh reader that skips whitespace.
                XElement rule = XElement.Load(r.ReadSubtree()).Element("LogicStatementObject");
                var ruleReader = new XmlTextReader(new StringReader(rule.ToString())) { WhitespaceHandling = WhitespaceHandling.None };
                // Steps past the LogicStatementObject start tag, so FromXML begins at the
                // statement's first child.
                ruleReader.ReadStartElement("LogicStatementObject");
                var statement = new LogicStatement();
                statement.FromXML(ruleReader, true);
                Statement = statement;
            }
            // Every tag is also passed to the base, which at its own level handles only the
            // StateVariableItems tag.
            base.ReadComplexProperties(r, tag);
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            // Lit needs all three: a statement, enabled and fired. A disabled statement shows the
            // off colour even after firing.
            bool lit = m_statement != null && m_statement.IsEnabled && m_statement.Fired;
            using (var brush = new SolidBrush(lit ? m_onColor : m_offColor))
                dc.FillEllipse(brush, 0, 0, Width - 1, Height - 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }

    /// <summary>
    /// The preset bar of a store/recall panel: a strip across the panel with its caption, the
    /// number of a preset, and buttons that store the panel's values as that preset and recall it.
    /// </summary>
    [TeltaNexControl]
    [Description("Panel Preset Bar")]
    [ToolboxName("Panel Preset Bar")]
    public class TeltaNexPresetSetupControl : TeltaNexControl, IDrawFastControl
    {
        /// <summary>
        /// NumericUpDown keeps the number between 1 and 999; setting PresetNumber outside that
        /// range throws ArgumentOutOfRangeException.
        /// </summary>
        private readonly NumericUpDown _presetNumber = new NumericUpDown { Minimum = 1, Maximum = 999, Width = 56, Dock = DockStyle.Right };

        public TeltaNexPresetSetupControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = SystemColors.Control;
            Size = new Size(240, 24);
            Text = "Presets";
            HelpLink = "PanelPresetBar.htm";
            var store = new Button { Text = "Store", Width = 56, Dock = DockStyle.Right };
            var recall = new Button { Text = "Recall", Width = 56, Dock = DockStyle.Right };
            // Panel is looked up at click time, so a bar that is not on a TeltaNexFormBase does
            // nothing. Recall fetches the stored preset by the form's id and the current number.
            store.Click += (s, e) => { if (Panel != null) Panel.StorePanelPreset(PresetNumber); };
            recall.Click += (s, e) => { if (Panel != null) Panel.RecallPanelPreset(Panel.PanelPresets.GetPreset(Panel.FormId, PresetNumber)); };
            Controls.AddRange(new Control[] { store, recall, _presetNumber });
        }

        /// <summary>The number of the preset the bar stores and recalls.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PresetNumber
        {
            // The box's decimal value is cast to int; with no decimal places set, it holds whole
            // numbers.
            get { return (int)_presetNumber.Value; }
            set { _presetNumber.Value = value; }
        }

        private TeltaNexFormBase Panel
        {
            get { return FindForm() as TeltaNexFormBase; }
        }

        public override string HappyClassName
        {
            get { return "Panel Preset Bar"; }
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            // The etched border is drawn before the caption; the child buttons and number box
            // paint themselves on top at the right.
            ControlPaint.DrawBorder3D(dc, ClientRectangle, Border3DStyle.Etched);
            TextRenderer.DrawText(dc, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }
}
