namespace EQGraphControl
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Base of the controls that paint themselves through Draw: highlight and greyed colour
    /// transforms, the value format, the designer size and a shared text measure.
    /// </summary>
    public class GraphControl : Control
    {
        private const int WS_EX_TRANSPARENT = 0x20;

        /// <summary>Brightens a colour by a fifth towards white.</summary>
        public static ColorMatrix highlightMatrix = new ColorMatrix(new[]
        {
            new float[] { 0.8f, 0, 0, 0, 0 },
            new float[] { 0, 0.8f, 0, 0, 0 },
            new float[] { 0, 0, 0.8f, 0, 0 },
            new float[] { 0, 0, 0, 1, 0 },
            new float[] { 0.2f, 0.2f, 0.2f, 0, 1 }
        });

        /// <summary>Turns a colour into a washed-out grey, as for a disabled control.</summary>
        public static ColorMatrix greyMatrix = new ColorMatrix(new[]
        {
            new float[] { 0.15f, 0.15f, 0.15f, 0, 0 },
            new float[] { 0.3f, 0.3f, 0.3f, 0, 0 },
            new float[] { 0.05f, 0.05f, 0.05f, 0, 0 },
            new float[] { 0, 0, 0, 1, 0 },
            new float[] { 0.25f, 0.25f, 0.25f, 0, 1 }
        });

        /// <summary>Draws an image through highlightMatrix.</summary>
        protected static ImageAttributes highlightAttr = MakeAttributes(highlightMatrix);

        private bool _highlight;
        private bool _exTransparent = true;
        private string _format = "0.##";

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Highlight
        {
            get { return _highlight; }
            set { _highlight = value; InvalidateEx(); }
        }

        [DefaultValue("0.##")]
        /// <summary>
        /// The control's name. The designer's site owns the name, so it is set there as well.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CtrlName
        {
            get { return Site != null ? Site.Name : Name; }
            set
            {
                if (Site != null)
                    Site.Name = value;
                Name = value;
            }
        }

        public virtual string Format
        {
            get { return _format; }
            set { _format = value; }
        }

        public virtual Size ControlSize
        {
            get { return Size; }
            set { Size = value; }
        }

        /// <summary>The control's bounds in its parent's coordinates.</summary>
        [Browsable(false)]
        public Rectangle ControlRectangle
        {
            get { return Bounds; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                if (_exTransparent)
                    cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }

        /// <summary>
        /// Drops the transparent window style for a control that paints its whole surface.
        /// </summary>
        protected void UndoExTransparentStyle()
        {
            if (_exTransparent)
            {
                _exTransparent = false;
                if (IsHandleCreated)
                    UpdateStyles();
            }
        }

        /// <summary>Custom invalidate; sub-controls can do something different or more.</summary>
        public virtual void InvalidateEx()
        {
            Invalidate();
        }

        public virtual void Draw(Graphics g)
        {
        }

        /// <summary>Runs a colour through a colour matrix, alpha included.</summary>
        public static Color AdjustColor(Color c, ColorMatrix m)
        {
            return Transform(c, m, true);
        }

        /// <summary>Runs a colour through a colour matrix and keeps its alpha.</summary>
        public static Color AdjustColorNA(Color c, ColorMatrix m)
        {
            return Transform(c, m, false);
        }

        private static Color Transform(Color c, ColorMatrix m, bool withAlpha)
        {
            float[] v = { c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f, 1f };
            float[] o = new float[4];
            for (int j = 0; j < 4; j++)
            {
                float s = 0;
                for (int i = 0; i < 5; i++)
                    s += v[i] * m[i, j];
                o[j] = Math.Max(0f, Math.Min(1f, s));
            }
            int a = withAlpha ? (int)Math.Round(o[3] * 255) : c.A;
            return Color.FromArgb(a, (int)Math.Round(o[0] * 255), (int)Math.Round(o[1] * 255), (int)Math.Round(o[2] * 255));
        }

        private static ImageAttributes MakeAttributes(ColorMatrix m)
        {
            var attr = new ImageAttributes();
            attr.SetColorMatrix(m);
            return attr;
        }

        [DllImport("user32.dll")]
        public static extern short GetAsyncKeyState(int vKey);

        /// <summary>The size of a text as drawn, without the padding GDI+ adds around it.</summary>
        public static SizeF MeasureString(Graphics g, string text, Font font)
        {
            return g.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
        }
    }
}
