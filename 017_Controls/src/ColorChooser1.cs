/*
 * Colour picker dialog whose chosen colour is stored only as the preview panel's BackColor:
 * clicking a swatch copies that swatch's colour there, so a caller sets Color, shows the form and
 * reads Color back after OK. OK and Cancel set the DialogResult, and the form's AcceptButton and
 * CancelButton map Enter and Esc to them. The optional custom button opens the full colour dialog,
 * starting from the current colour. The layout panel's width limit makes its contents wrap: rows
 * of swatches, then the preview, then the buttons.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Controls
{
    /// <summary>
    /// Colour picker dialog: a palette of swatches, a preview of the chosen colour, OK and Cancel;
    /// with allowCustomColors a "More colours" button opens the full colour dialog.
    /// </summary>
    public class ColorChooser1 : Form
    {
        /// <summary>
        /// Each 20-pixel swatch with 2-pixel margins takes 24 pixels. The 208-pixel width less
        /// 4-pixel padding on each side leaves 200, so 8 fit per row and these 24 colours make 3
        /// rows.
        /// </summary>
        private static readonly Color[] Palette =
        {
            Color.White, Color.Silver, Color.Gray, Color.Black, Color.Red, Color.Maroon, Color.Yellow, Color.Olive,
            Color.Lime, Color.Green, Color.Aqua, Color.Teal, Color.Blue, Color.Navy, Color.Fuchsia, Color.Purple,
            Color.Orange, Color.Brown, Color.Pink, Color.Gold, Color.SkyBlue, Color.LightGreen, Color.Violet, Color.Coral,
        };

        private readonly Panel _preview = new Panel { Width = 188, Height = 20, BorderStyle = BorderStyle.FixedSingle };

        public ColorChooser1(bool allowCustomColors)
        {
            Text = "Colour";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var layout = new FlowLayoutPanel { AutoSize = true, MaximumSize = new Size(208, 0), Padding = new Padding(4) };
            foreach (Color color in Palette)
            {
                var swatch = new Button { BackColor = color, Width = 20, Height = 20, FlatStyle = FlatStyle.Flat, Margin = new Padding(2) };
                // Every swatch shares this handler; the colour comes from the clicked button's own
                // BackColor.
                swatch.Click += (s, e) => Color = ((Button)s).BackColor;
                layout.Controls.Add(swatch);
            }
            // Breaks the flow after the last swatch, so the preview starts on its own row even
            // when the final swatch row is short.
            layout.SetFlowBreak(layout.Controls[layout.Controls.Count - 1], true);
            layout.Controls.Add(_preview);
            layout.SetFlowBreak(_preview, true);
            if (allowCustomColors)
            {
                var more = new Button { Text = "More colours...", AutoSize = true };
                more.Click += (s, e) => ChooseCustomColor();
                layout.Controls.Add(more);
            }
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            layout.Controls.Add(ok);
            layout.Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(layout);
        }

        /// <summary>The chosen colour; set it before showing to start from that colour.</summary>
        public Color Color
        {
            // Colour has no backing field; the shown preview colour is the returned colour.
            get { return _preview.BackColor; }
            set { _preview.BackColor = value; }
        }

        private void ChooseCustomColor()
        {
            // The full dialog opens on the current colour; when it is cancelled, the chosen colour
            // stays unchanged.
            using (var dialog = new ColorDialog { Color = Color, FullOpen = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    Color = dialog.Color;
            }
        }
    }
}
