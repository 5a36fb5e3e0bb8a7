using System;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using Utilities;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Drawing.Drawing2D;

namespace EQGraphControl
{
    public class EQBlock : GraphControl
    {
        #region Class Fields

        private EQGraph _parentGraph;
        private BlockType _blockType;
        private EQCurve _curve;
        private int _drawX;
        private int _drawY;
        private int _offsetX;
        private double _frequency;
        /// <summary>
        /// Defaults to '.', but the constructor replaces it with the first character of the current
        /// culture's decimal separator, so the padding helpers split on the same character that
        /// double.ToString produces.
        /// </summary>
        readonly char _ds = '.';

        #endregion

        public EQBlock()
        {
            // Windows default if OS type is decimal based vis a comma for, say, 
            // German text then this will keep the behaviour of the program consistent
            Thread thread = Thread.CurrentThread;
            var nfi = thread.CurrentCulture;
            var decimalSeparator = nfi.NumberFormat.NumberDecimalSeparator;
            // Only the first character is used; Split and the padding suffixes assume a
            // one-character separator.
            _ds = decimalSeparator[0];
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            Size = new Size(50, 50);

            this.TabStop = true;
            // Subscribes to a static event, which holds a reference to this block until Dispose
            // unsubscribes it.
            QBandwidthConversion.QBandwidthCovertEvent += ConvertingQBandwidth;
        }
        
        /// <summary>
        /// Removes the static event subscription made in the constructor; without it the static
        /// event would keep disposed blocks alive and keep calling them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (QBandwidthConversion.QBandwidthCovertEvent != null)
            {
                QBandwidthConversion.QBandwidthCovertEvent -= ConvertingQBandwidth;
            }
            base.Dispose(disposing);
        }
        public int FilterNumber
        {
            // Requires Curve to be set first, or this throws a NullReferenceException.
            get { return _curve.BandNumber; }
        }

        /// <summary>
        /// Redraws the whole parent graph rather than the block's own client area, because the
        /// block is painted by the graph at DrawX and DrawY and not at its Location.
        /// </summary>
        public void InvalidateHelper()
        {
            if (_parentGraph != null)
            {
                _parentGraph.InvalidateEx();
            }
        }

        #region Properities
        [Browsable(false)]
        public EQGraph ParentGraph
        {
            get { return _parentGraph; }
            set { _parentGraph = value; }
        }

        [PropertyOrder(140)]
        [Browsable(false)]
        [DisplayName("Block Type")]
        [Description("What is the block attached to.")]
        [Category("Filter Values")]
        public BlockType BlockType
        {
            get { return _blockType; }
            set { _blockType = value;
             InvalidateHelper();
            }
        }
        [DisplayName("Curve")]
        [Browsable(false)]
        [PropertyOrder(145)]
        [Category("Filter Values")]
        [Description("Corresponding Curve.")]
        public EQCurve Curve
        {
            get { return _curve; }
            set { _curve = value;
                InvalidateHelper();
            }
        }

        /// <summary>
        /// Parent Graph stuffs the co-ordinates in here when ever the graph is repainted.
        /// The Location property is not used, because the control is overlain on the graph
        /// control and the control itself paints things in areas other than it's client area 
        /// and when that region is updated during graph invalidation events the block elements 
        /// are not updated by the control.
        /// </summary>
        [Browsable(false)]
        public int DrawX
        {
            get { return _drawX; }
            set { _drawX = value; }
        }
        #endregion
        
        /// <summary>
        /// Positions the block so it is centred horizontally on its band's centre frequency and
        /// sits just below the graph area. Does nothing until both the parent graph and the curve
        /// are set.
        /// </summary>
        public void CalculateLocation()
        {
            if (_parentGraph != null && _curve != null)
            {
                switch (_blockType)
                {
                    // Only parametric curves update _frequency; for any other block type the last
                    // stored frequency is kept.
                    case BlockType.PEQ_CURVE:
                        ParametricEQCurve PEQcurve;
                        PEQcurve = _curve as ParametricEQCurve;
                        if (PEQcurve != null)
                        {
                            _frequency = PEQcurve.CenterFreq;
                        }
                        break;
                }
                float x = _parentGraph.ConvertFreqToX(_frequency);
                // Shifts left by half the block width so the centre frequency lines up with the
                // middle of the block. For example, x = 300 and BlockWidth = 50 gives 275, before
                // the margin is added.
                x -= _parentGraph.BlockWidth / 2f;
                // ConvertFreqToX gives a coordinate inside the plot, so the left margin is added
                // to reach the graph control's coordinates.
                x += _parentGraph.MarginWidth;
                // Force to nearest pixel.
                _drawX = (int)(x + 0.5f);
                // Every block shares the same top edge, which is the combined height of the graph
                // and its margin.
                _drawY = _parentGraph.GraphAndMarginHeight;
            }
        }
        /// <summary>
        /// Event handler for change in qbandwidth units.
        /// </summary>
        /// <param name="sender"></param>
        private void ConvertingQBandwidth(object sender)
        {
            InvalidateHelper();
        }

        #region Hit Testing

        /// <summary>
        /// tests whether x,y point is within one and linches the drag / click
        /// to the block being effected.
        /// </summary>
        /// <param name="x">The client x-position of the mouse</param>
        /// <param name="y">The client y-position of the mouse</param>
        /// <param name="latch">determines whether to drag the block as a whole, or to 
        /// open the editor dialog box. The former is possible when the user right-clicks, 
        /// the latter when the mouse just clicks over block.</param>
        /// <returns>true if mouse is over block, otherwise false.</returns>
        public bool PointOnBlock(int x, int y, bool latch)
        {
            if (_parentGraph == null || !_parentGraph.ShowBlocks) return false;
            bool ret = (x > _drawX) && (y > _drawY) && 
                       (x < _drawX + Width) && (y < _drawY + Height);
            // Calculate X and Y offsets, used if the user drags the block.
            if (ret)
            {
                // Records the distance from the pointer to the band's centre pixel, so Drag keeps
                // that distance and the block does not jump to the pointer. For example, centre
                // pixel 310 and a click at 300 gives _offsetX = 10.
                if (latch)
                {
                    // Rounds to the nearest pixel, as CalculateLocation does. The margin is not
                    // added here, so Drag must pass x in the same space.
                    int cf = (int)(_parentGraph.ConvertFreqToX(_frequency) + 0.5);
                    _offsetX = cf - x;
                }
            }
            return ret;
        }

        #endregion
        /// <summary>
        /// Moves the band's centre frequency to follow the pointer. Read-only curves are left
        /// unchanged.
        /// </summary>
        public void Drag(int x, int y)
        {
            if (_parentGraph == null || _curve == null)
            {
                return;
            }
            if (!_curve.IsWriteable)
            {
                return;
            }
            // The frequency is rounded to a whole number of hertz before it is stored.
            _frequency = Convert.ToInt32(_parentGraph.ConvertXToFreq(x + _offsetX));

            if (_blockType == BlockType.PEQ_CURVE)
            {
                var curve = _curve as ParametricEQCurve;
                if (curve != null) curve.CenterFreq = _frequency;
            }
        }
        
        #region Drawing
        /// <summary>
        /// Renders the label block into an off-screen bitmap of the control's size, then copies it
        /// to the graph at DrawX and DrawY rather than at the control's Location.
        /// </summary>
        public override void Draw(Graphics g)
        {
            if (_curve == null)
            {
                return;
            }
            if (!_curve.DrawBlockLabel)
            {
                return;
            }
            Bitmap b = new Bitmap(Width, Height);
            Graphics g2 = Graphics.FromImage(b);

            Color borderColor;
            borderColor = _curve.Active ? _curve.Color : Color.Gray;

            Color backColor;
            Color frontColor;
            // The selected block is drawn with inverted colours, white on black becoming black on
            // white. This dereferences _parentGraph without a null check.
            if (this == _parentGraph.SelectedBlock)
            {
                frontColor = Color.Black;
                backColor = Color.White;
            }
            else
            {
                backColor = Color.Black;
                frontColor = Color.White;
            }

            // The rectangle is one pixel smaller than the bitmap, so the one-pixel border's right
            // and bottom edges stay inside it.
            Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
            SolidBrush sb = new SolidBrush(backColor);
            g2.FillRectangle(sb, r);
            sb.Dispose();
       
            Pen p = new Pen(borderColor, 1);
            g2.DrawRectangle(p, r);


            FilterGenus curveGenus = FilterGenus.PARAMETRIC;
            double gain = 0.0;
            string filterType = "";
            ParametricEQCurve iCurve = null;

            if (_blockType == BlockType.PEQ_CURVE)
            {
                iCurve = _curve as ParametricEQCurve;
                if (iCurve != null)
                {
                    curveGenus = iCurve.CurveGenus;
                    gain = iCurve.GainDB;
                    filterType = iCurve.FilterTypeLabelShort;
                }
            }

            ArrayList textList = new ArrayList {filterType};
            string f;
            
                /* Create shortened label for block representation */
            if (_frequency < 1000)
                f = Convert.ToInt32( _frequency).ToString() + "Hz";
            else
                f = PadFreq(Math.Round(Convert.ToInt32(_frequency) / 1000.0, 3).ToString())+ "KHz";

            /* Create shortened label for block representation */           
            textList.Add(f);
            // Gain is shown to one decimal; whole values are padded, so 3 becomes "3.0dB".
            textList.Add(PadGain(Math.Round(gain, 1).ToString())+"dB");

            if (iCurve != null && (curveGenus == FilterGenus.PARAMETRIC ||
                curveGenus == FilterGenus.NOTCH))
            {
                // For any non-parametric block, curveGenus stays PARAMETRIC and iCurve stays null,
                // so no Q row is added.
                textList.Add("Q " + Math.Round(iCurve.Q*1000/1000, 3).ToString("0.###"));
            }
            else if(curveGenus == FilterGenus.VARIABLE_Q)
            {
                // Variable-Q bands show Q divided by 1.0322; the multiply by 100 and divide by 100
                // cancel each other out.
                textList.Add("Q " + Math.Round(iCurve.Q*100/1.0322/100, 3).ToString("0.###"));
            }
            else
            {
                // Only the LPSh2 and HPSh2 types get a slope row; any other type has only three
                // rows.
                if (iCurve != null && (iCurve.FilterTypeLabelShort == "LPSh2" || iCurve.FilterTypeLabelShort == "HPSh2"))
                {
                    textList.Add("SL " + Math.Round(iCurve.Slope, 3).ToString("0.###"));
                }
            }
            /* End of block representation label prep for block graphic*/

            /* Calculate Spacing for text in block feature */
            var textXLoc = new ArrayList();
            float textHeight = 0;
            foreach (string line in textList) //Calculate the X location for the center lines
            {
                SizeF size = MeasureString(g2, line, _parentGraph.BlockFont);
                float textX = (Width - size.Width) / 2.0f;

                textXLoc.Add(Math.Max(textX, 0.0f));
                // Keeps the height of the last line measured; every row is assumed to be that
                // height.
                textHeight = size.Height;
            }

            // Splits the inner height, less the top and bottom border widths, evenly between the
            // rows. For example, a height of 50 with four rows gives (50 - 2) / 4 = 12 per row.
            float rowHeight = (Height - 2.0f * p.Width) / textList.Count;
                //Calculate Space for Y direction of block of rows
            float rowOffset = (rowHeight / 2.0f) - (textHeight / 2.0f); // Offset for text in row
            /* End of parameter computations*/

            var sb2 = new SolidBrush(frontColor);

            for (int i = 0; i < textList.Count; i++)
                       //Finally Draw block label with start location of rows
            {
                string line = (string) textList[i];
                float startX = (float) textXLoc[i];
                float startY = rowHeight * i + rowOffset + p.Width; 
                g2.DrawString(line, _parentGraph.BlockFont, sb2, startX, startY);
            }
            // Clean Up 
            sb2.Dispose();
            p.Dispose();

            // The bitmap b is disposed once it has been copied to the graph.
            g.DrawImageUnscaled(b, _drawX, _drawY,Width, Height);
            g2.Dispose();
            b.Dispose();
        }
        #endregion
        /// <summary>
        /// Pad a gain label with zeros to avoid size action in block graphic
        /// </summary>
        /// <param name="str">The string to pad</param>
        /// <returns>Padded string</returns>
        string PadGain(string str)
        {
            // A culture-formatted number with no separator is a whole number, so it gets one
            // decimal zero.
            string[] strsCheckDim = str.Split(_ds);
            if (strsCheckDim.Length > 1)
                return str;
            return str + _ds + "0";
        }

        /// <summary>
        /// Pad a freq label with zeros to avoid size action in block graphic
        /// </summary>
        /// <param name="str">The string to pad</param>
        /// <returns>Padded string</returns>
        string PadFreq(string str)
        {
            string[] strsCheckDim = str.Split(_ds);
            if (strsCheckDim.Length <= 1)
                return str + _ds + "000";
            if (strsCheckDim[1].Length > 2)
                return str;
            if (strsCheckDim[1].Length > 1)
                return str + "0";
            return str + "00";
        }

        public void PaintTransparentBackground(Control c, Bitmap b)
        {
            //do nothing
        }
    }
}
