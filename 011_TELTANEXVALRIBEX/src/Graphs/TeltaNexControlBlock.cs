/*
 * Provides a small labelled box drawn under an EQ graph for one filter curve, which the user can
 * drag left and right to change that curve's frequency, plus a type converter that fills a
 * property-grid dropdown with a curve's usable filter types. The graph links a block to itself and
 * to a curve through ParentGraph, Curve and BlockType. CalculateLocation then reads the curve's
 * frequency for that block type and turns it into a screen position. PointOnBlock hit-tests a
 * click and, when latching, records the cursor's offset from the frequency's x. Drag turns the
 * cursor plus that offset back into a frequency and writes it to the curve, and Draw paints the
 * box and its text lines. The fields _frequency, _drawX, _drawY, _offsetX and a drag-threshold
 * flag carry state between these calls; OnMouseDown resets the flag, and the constructor
 * subscribes to a static event that Dispose removes.
 */
using System;
using System.Drawing;
using Utilities;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

namespace TELTANEX.VALRIBEX.Graphs
{
	/// <summary>
	/// A block does nothing useful until ParentGraph and Curve are set: CalculateLocation,
	/// PointOnBlock and Drag return early or do nothing without them, and every coordinate the
	/// block uses comes from the parent graph's conversions.
	/// </summary>
	public class TeltaNexControlBlock : TeltaNexControl
	{
		#region Fields
		/// <summary>
		/// Source of frequency/x conversions, margins, block width, font, number format and the
		/// selected block; assigned through ParentGraph.
		/// </summary>
		TeltaNexEQGraph         _parentGraph;
		/// <summary>
		/// Chooses which frequency of the curve this block follows, so one crossover or FIR curve
		/// can have separate highpass and lowpass blocks.
		/// </summary>
		BlockType           _blockType;
        TeltaNexEQCurve         _curve;
		/// <summary>
		/// Top-left corner of the box in the coordinates passed to Draw and PointOnBlock;
		/// recomputed by CalculateLocation.
		/// </summary>
		int					_drawX;
		int					_drawY;
		/// <summary>
		/// Set when a click latches: the frequency's x minus the cursor x, so Drag keeps the
		/// grabbed point under the cursor instead of snapping the frequency to it.
		/// </summary>
		int					_offsetX;
		/// <summary>
		/// False from each mouse press until the first drag that passes the pixel threshold; once
		/// true, small moves are applied too.
		/// </summary>
		bool				_isBlockPixelsRestrictExceeded;
        /// <summary>
        /// Cached frequency shared by CalculateLocation, Drag, PointOnBlock and the text in Draw;
        /// it starts at 0 and keeps its last value when a block type and curve type do not match.
        /// </summary>
        double              _frequency;
		#endregion

		#region Constructors

		public TeltaNexControlBlock()
		{
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);

			// Default box size; Draw centres its text lines inside Width and Height, and
			// PointOnBlock uses them as the clickable area.
			this.Size = new Size( 50, 50 );

            this.TabStop = true;
            // The event is static, so the subscription keeps a reference to this block until
            // Dispose removes it; the handler only requests a redraw so the label text is
            // refreshed.
            QBandwidthConversion.QBandwidthCovertEvent += new QBandwidthConvertHandler(ConvertingQBandwidth);
		}

        protected override void Dispose(bool disposing)
        {
            if (QBandwidthConversion.QBandwidthCovertEvent != null)
            {
                // Removing with a newly created delegate works because delegate equality compares
                // target and method, not instance.
                QBandwidthConversion.QBandwidthCovertEvent -= new QBandwidthConvertHandler(ConvertingQBandwidth);
            }
            base.Dispose(disposing);
        }

		#endregion

		#region TeltaNexControl overrides

		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		override public string HappyClassName
		{
			get{return "Control Block";}
		}

		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
		override public double Version
		{
            get{return 2.0;}
		}

		#endregion

        /// <summary>
        /// Redraw requests go to the parent graph, because the box is painted at graph coordinates;
        /// with no parent this call does nothing.
        /// </summary>
        public void InvalidateHelper()
        {
            if (_parentGraph != null)
            {
                _parentGraph.InvalidateEx();
            }
        }

		#region Properties

		[System.ComponentModel.Browsable(false)]
		public TeltaNexEQGraph ParentGraph
		{
			get{return _parentGraph;}
			set{ _parentGraph = value;}
		}

        [PropertyOrderAttribute(140)]
        [DisplayName("Block Type")]
        [Description("What is the block attached to.")]
        [System.ComponentModel.Browsable(false)]
        [Category("Filter Values")]
        public BlockType BlockType
		{
			get{return _blockType;}
			// Changing the type only triggers a redraw; the position moves only after
			// CalculateLocation is called again.
			set
			{
				_blockType = value;
                InvalidateHelper();
			}
		}

        [System.ComponentModel.Category("Filter Values")]
        [DisplayName("Curve")]
        [PropertyOrderAttribute(145)]
        [System.ComponentModel.Browsable(false)]
        [Description("Corresponding Curve.")]
        public TeltaNexEQCurve Curve
        {
            get { return _curve; }
            set
            {
                _curve = value;
                InvalidateHelper();
            }
        }

        /// <summary>
        /// Writing DrawX neither redraws nor persists past the next CalculateLocation, which
        /// overwrites it.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
		public int DrawX
		{
			get{return _drawX;}
			set
			{ 
				_drawX = value; 
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Picks the frequency for the block type, maps it to x, then centres the box on it and
		/// shifts by the left margin. Example: ConvertFreqToX returns 300.3, BlockWidth is 50 and
		/// MarginWidth is 40, so 300.3 - 25 + 40 = 315.3, and adding 0.5 before the cast gives
		/// _drawX = 315.
		/// </summary>
		public void CalculateLocation()
		{
			if(_parentGraph != null && _curve != null)
			{
                TeltaNexCrossoverCurve crvCrossover = null;
                TeltaNexParametricEQCurve crvParametric = null;
                TeltaNexDeEsserCurve crvDeEsser = null;
                TeltaNexFIRCurve crvFir = null;
                TeltaNexMEQCurve crvMeq = null;

                switch (_blockType)
                {
                    case BlockType.PEQ_CURVE:
                        crvParametric = _curve as TeltaNexParametricEQCurve;
                        if (crvParametric != null)
                        {
                            _frequency = crvParametric.CenterFreq;
                        }
                        break;
                    case BlockType.HIGHPASS_CROSSOVER:
                        crvCrossover = _curve as TeltaNexCrossoverCurve;
                        if (crvCrossover != null)
                        {
                            _frequency = crvCrossover.HighpassFrequency;
                        }
                        break;
                    case BlockType.LOWPASS_CROSSOVER:
                        crvCrossover = _curve as TeltaNexCrossoverCurve;
                        if (crvCrossover != null)
                        {
                            _frequency = crvCrossover.LowpassFrequency;
                        }
                        break;
                    case BlockType.DEESSER_CURVE:
                        crvDeEsser = _curve as TeltaNexDeEsserCurve;
                        if (crvDeEsser != null)
                        {
                            _frequency = crvDeEsser.Frequency;
                        }
                        break;
                    case BlockType.FIR_HIGHPASS_CURVE:
                        crvFir = _curve as TeltaNexFIRCurve;
                        if(crvFir != null)
                        {
                            _frequency = crvFir.HighpassFrequency;
                        }
                        break;
                    case BlockType.FIR_LOWPASS_CURVE:
                        crvFir = _curve as TeltaNexFIRCurve;
                        if (crvFir != null)
                        {
                            _frequency = crvFir.LowpassFrequency;
                        }
                        break;
                    case BlockType.MEQ_CURVE:
                        crvMeq = _curve as TeltaNexMEQCurve;
                        if (crvMeq != null)
                        {
                            // The MEQ block sits at the screen midpoint of its band: the x
                            // positions of FreqLo and FreqHi are averaged and then converted back,
                            // e.g. x 100 and 200 give the frequency at x 150, which equals the
                            // arithmetic mean of the two frequencies only on a linear axis.
                            _frequency = _parentGraph.ConvertXToFreq((_parentGraph.ConvertFreqToX(crvMeq.FreqLo) + _parentGraph.ConvertFreqToX(crvMeq.FreqHi))/2);
                        }
                        break;
                    default:
                        break;
                }
                // When no case matched or the cast failed, _frequency keeps its previous value, so
                // the block stays where it was.
                float location = _parentGraph.ConvertFreqToX(_frequency);
                //center
                location -= ((_parentGraph.BlockWidth / 2.0f));
                //left margin
                location += _parentGraph.MarginWidth;
                // Adding 0.5 before the truncating cast rounds to the nearest pixel for
                // non-negative positions.
                _drawX = (int)(location + 0.5f);
                // Places the top of the box just below the graph and its margin, so blocks form a
                // row under the curves.
                _drawY = _parentGraph.GraphAndMarginHeight;
			}
		}

        private void ConvertingQBandwidth(object sender)
        {
            InvalidateHelper();
        }

        /// <summary>
        /// The comparisons are strict, so edges do not count: with _drawX 315 and Width 50, only X
        /// from 316 to 364 hits. On a latching hit the offset is measured from the unmargined
        /// frequency x; Drag adds it back, which cancels the margin. Example: frequency x 300 and
        /// click at 320 give _offsetX -20; moving to 350 later converts x 330.
        /// </summary>
        public bool PointOnBlock(int X, int Y, bool latch)
		{
            // With blocks hidden on the graph, no click reaches a block, which also stops latching
            // and therefore dragging from a hit.
            if (_parentGraph == null || _parentGraph.ShowBlocks == false)
            {
                return false;
            }

		    bool onBlock = (X > _drawX) && (Y > _drawY) &&
			        (X < _drawX + Width) && (Y < _drawY + Height);

			if(onBlock)
			{
                if (latch)
                {
                    int location = (int)(_parentGraph.ConvertFreqToX(_frequency) + 0.5);
                    _offsetX = location - X;
                }
			}

			return onBlock;
		}

        /// <summary>
        /// Ignores curves that cannot be selected or written. After each press, moves closer than
        /// the graph's pixel threshold to _drawX (the box's left edge) are dropped: with _drawX 315
        /// and a threshold of 5, X 318 is ignored and X 325 moves the block. Drag does not update
        /// _drawX, so CalculateLocation must run afterwards to move the box.
        /// </summary>
        public void Drag(int X, int Y)
        {
            if (_parentGraph == null || _curve == null || _curve.IsSelectable == false)
            {
                return;
            }

            if (_curve.IsWriteable == false)
            {
                return;
            }

            int diffFromDrawX = Math.Abs(X - _drawX);
            if (!_isBlockPixelsRestrictExceeded && diffFromDrawX < _parentGraph.FrequecnyBlockDragRestrictInPixels)
            {
                return;
            }


            // The cursor x plus the latched offset is converted back to a frequency here, before
            // the switch, even for MEQ blocks whose case does not use it.
            _frequency = _parentGraph.ConvertXToFreq(X + _offsetX);

            TeltaNexCrossoverCurve crvCrossover;
            TeltaNexParametricEQCurve crvParametric;
            TeltaNexDeEsserCurve crvDeEsser;
            TeltaNexFIRCurve crvFir;

            switch (_blockType)
            {
                case BlockType.PEQ_CURVE:
                    crvParametric = _curve as TeltaNexParametricEQCurve;
                    if (crvParametric != null)
                    {
                        crvParametric.CenterFreq = _frequency;
                    }
                    break;
                case BlockType.HIGHPASS_CROSSOVER:
                    crvCrossover = _curve as TeltaNexCrossoverCurve;
                    if (crvCrossover != null)
                    {
                        crvCrossover.HighpassFrequency = _frequency;
                    }
                    break;
                case BlockType.LOWPASS_CROSSOVER:
                    crvCrossover = _curve as TeltaNexCrossoverCurve;
                    if (crvCrossover != null)
                    {
                        crvCrossover.LowpassFrequency = _frequency;
                    }
                    break;
                case BlockType.DEESSER_CURVE:
                    crvDeEsser = _curve as TeltaNexDeEsserCurve;
                    if (crvDeEsser != null)
                    {
                        crvDeEsser.Frequency = _frequency;
                    }
                    break;
                case BlockType.FIR_HIGHPASS_CURVE:
                    crvFir = _curve as TeltaNexFIRCurve;
                    if (crvFir != null)
                    {
                        crvFir.HighpassFrequency = _frequency;
                    }
                    break;
                case BlockType.FIR_LOWPASS_CURVE:
                    crvFir = _curve as TeltaNexFIRCurve;
                    if (crvFir != null)
                    {
                        crvFir.LowpassFrequency = _frequency;
                    }
                    break;
                case BlockType.MEQ_CURVE:
                    TeltaNexMEQCurve crvMeq = _curve as TeltaNexMEQCurve;
                    if (crvMeq != null)
                    {
                        // Dragging an MEQ block shifts FreqLo and FreqHi by the same screen-x
                        // distance, so the band keeps its width and its midpoint follows the cursor.
                        float xLo = _parentGraph.ConvertFreqToX(crvMeq.FreqLo);
                        float xHi = _parentGraph.ConvertFreqToX(crvMeq.FreqHi);
                        // Example: FreqLo at x 100 and FreqHi at x 200 give a midpoint of 150;
                        // with cursor plus offset at 170 the shift is 20, so the new band spans x
                        // 120 to 220.
                        float shift = (X + _offsetX) - (xLo + xHi) / 2;
                        double newLo = _parentGraph.ConvertXToFreq(xLo + shift);
                        double newHi = _parentGraph.ConvertXToFreq(xHi + shift);
                        crvMeq.FreqLo = newLo;
                        crvMeq.FreqHi = newHi;
                    }
                    break;
                default:
                    break;
            }
            // Set after any move that passed the guards, even when the block type matched no case,
            // so later small moves are no longer filtered.
            _isBlockPixelsRestrictExceeded = true;
        }

        /// <summary>
        /// Paints nothing when there is no curve or its label is turned off. The box is filled with
        /// the border colour and outlined in the curve colour, or in gray for an inactive curve.
        /// The selected block uses white fill with black text, others use black fill with white
        /// text, and a non-selectable curve is always black with light gray text.
        /// </summary>
        public override void  Draw(Graphics dc)
		{
            if (_curve == null)
            {
                return;
            }
            if (_curve.DrawBlockLabel == false)
            {
                return;
            }

			Color curveColor = _curve.Active ? _curve.Color : Color.Gray;
            Color borderColor;
            Color fontColor;
            if (this == _parentGraph.SelectedBlock)
            {
                fontColor = Color.Black;
                borderColor = Color.White;
            }
            else
            {
                borderColor = Color.Black;
                fontColor = Color.White;
            }


            if (_curve.IsSelectable == false)
            {
                borderColor = Color.Black;
                fontColor = Color.LightGray;
            }


            // One pixel narrower and shorter than the control, so the 1-pixel outline stays within
            // Width by Height.
            Rectangle rc = new Rectangle(_drawX, _drawY, Width - 1, Height - 1);
            SolidBrush sb = new SolidBrush(borderColor);
            dc.FillRectangle(sb, rc);
            sb.Dispose();

            if (_curve.MixedState && _curve.IsMixedStateOnGraphLabelVisible)
            {
                // Drawn after the fill and before the outline and text, so the text is painted
                // over the icon.
                dc.DrawImage(AlertIconMixed, _drawX + 4, _drawY + 4, AlertIconMixed.Width, AlertIconMixed.Height);
            }

            Pen pn = new Pen(curveColor, 1);
            dc.DrawRectangle(pn, rc);

            //------------------------------
            //Get Parameters for curve type
            //------------------------------
            FilterGenus genus = FilterGenus.PARAMETRIC;
            double bandGain = 0;
            string typeText = "";
            TeltaNexParametricEQCurve crvParametric = null;
            TeltaNexCrossoverCurve crvCrossover = null;
            TeltaNexDeEsserCurve crvDeEsser = null;
            TeltaNexFIRCurve crvFir = null;
            TeltaNexMEQCurve crvMeq = null;
            switch (_blockType)
            {
                case BlockType.PEQ_CURVE:
                    crvParametric = _curve as TeltaNexParametricEQCurve;
                    if (crvParametric != null)
                    {
                        genus = crvParametric.CurveGenus;
                        bandGain = crvParametric.GainDB;
                        typeText = crvParametric.FilterTypeLabelShort;
                    }
                    break;
                case BlockType.HIGHPASS_CROSSOVER:
                    crvCrossover = _curve as TeltaNexCrossoverCurve;
                    if (crvCrossover != null)
                    {
                        genus = crvCrossover.HighpassCurveGenus;
                        typeText = crvCrossover.HighpassSlopeTypeLabelShort;
                        bandGain = crvCrossover.BandpassGain;
                    }
                    break;
                case BlockType.LOWPASS_CROSSOVER:
                    crvCrossover = _curve as TeltaNexCrossoverCurve;
                    if (crvCrossover != null)
                    {
                        genus = crvCrossover.LowpassCurveGenus;
                        typeText = crvCrossover.LowpassSlopeTypeLabelShort;
                        bandGain = crvCrossover.BandpassGain;
                    }
                    break;
                case BlockType.DEESSER_CURVE:
                    crvDeEsser = _curve as TeltaNexDeEsserCurve;
                    if (crvDeEsser != null)
                    {
                        genus = FilterGenus.DEESSER;
                        bandGain = 0;
                        typeText = "DeEss";
                    }
                    break;
                case BlockType.FIR_HIGHPASS_CURVE:
                    crvFir = _curve as TeltaNexFIRCurve;
                    if (crvFir != null)
                    {
                        // A FIR block whose side is not in the current mode stops here, after the
                        // fill and outline, leaving an empty box.
                        if (crvFir.Mode == FirMode.HIGHPASS || crvFir.Mode == FirMode.BANDPASS)
                        {
                            genus = crvFir.HighpassCurve.CurveGenus;
                            typeText = crvFir.HighpassCurve.TypeLabel;
                            bandGain = crvFir.HighpassCurve.BandpassGain;
                        }
                        else
                        {
                            return;
                        }
                    }
                    break;
                case BlockType.FIR_LOWPASS_CURVE:
                    crvFir = _curve as TeltaNexFIRCurve;
                    if (crvFir != null)
                    {
                        if (crvFir.Mode == FirMode.LOWPASS || crvFir.Mode == FirMode.BANDPASS)
                        {
                            genus = crvFir.LowpassCurve.CurveGenus;
                            typeText = crvFir.LowpassCurve.TypeLabel;
                            bandGain = crvFir.LowpassCurve.BandpassGain;
                        }
                        else
                        {
                            return;
                        }
                    }
                    break;
                case BlockType.MEQ_CURVE:
                    crvMeq = _curve as TeltaNexMEQCurve;
                    if (crvMeq != null)
                    {
                        genus = FilterGenus.MEQ;
                        bandGain = crvMeq.GainDB;
                        typeText = "MEQ";
                    }
                    break;
                default:
                    break;
            }
			// The optional block label comes first; every line then gets an equal vertical slot in
			// the box.
			List<string> lines = new List<string>();
            if (_curve.BlockLabel != null && _curve.BlockLabel.Length > 0)
            {
                lines.Add(_curve.BlockLabel);
            }
			// The parametric, notch and variable-Q branches all read crvParametric, so these
			// genera assume the curve is a TeltaNexParametricEQCurve.
			if(genus == FilterGenus.PARAMETRIC || genus == FilterGenus.NOTCH)
			{
                StateVariable fSv = null;
                fSv = crvParametric.GetPrimarySV((ushort)BlockConfigSVs.Frequency);
                if(fSv != null)
                {
                    lines.Add(fSv.UnitValueToUnitStringAttributed(_frequency, Foundation.eSvUnits.Frequency_Hz, _parentGraph.Format, true));
                }
                else
                {
                    // The graph's static fallback state variables are shared by all blocks, so
                    // each branch sets the unit type it needs before formatting with them.
                    if(TeltaNexEQGraph._bogusFreqSV.UnitType != Foundation.eSvUnits.Frequency_Hz)
                    {
                        TeltaNexEQGraph._bogusFreqSV.UnitType = Foundation.eSvUnits.Frequency_Hz;
                    }
                    lines.Add(TeltaNexEQGraph._bogusFreqSV.ValueToUnitStringAttributed(_frequency, Foundation.eSvUnits.Frequency_Hz, _parentGraph.Format, true));
                }

                fSv = crvParametric.GetPrimarySV((ushort)BlockConfigSVs.Gain);
                if(fSv != null)
                {
                    lines.Add(fSv.UnitValueToUnitStringAttributed(bandGain, Foundation.eSvUnits.Gain_dB, _parentGraph.Format, true));
                }
                else
                {
                    if(TeltaNexEQGraph._bogusGainSV.UnitType != Foundation.eSvUnits.Gain_dB)
                    {
                        TeltaNexEQGraph._bogusGainSV.UnitType = Foundation.eSvUnits.Gain_dB;
                    }
                    lines.Add(TeltaNexEQGraph._bogusGainSV.UnitValueToUnitString(bandGain));
                }

                fSv = crvParametric.GetPrimarySV((ushort)BlockConfigSVs.Q);
                if(fSv != null)
                {
                    // Q is always formatted with at most three decimals here, not with the graph's
                    // format.
                    lines.Add(fSv.UnitValueToUnitStringAttributed(crvParametric.Q, Foundation.eSvUnits.NoUnits, "0.###", false));
                }
                else
                {
                    // Fallback rounding to three decimals, e.g. Q 1.41421 becomes 1414.21, then
                    // 1414, then 1.414, shown as "Q1.414".
                    lines.Add("Q" + (Math.Round(crvParametric.Q * 1000.0) / 1000.0).ToString("0.###"));
                }
            
			}
			else if(genus == FilterGenus.MEQ)
			{
				lines.Add(typeText);
				// MEQ lines use the raw values with default number formatting and a suffix, e.g.
				// 250 becomes "250Hz", rather than the graph format.
				lines.Add(crvMeq.FreqLo + "Hz");
				lines.Add(bandGain + "dB");
			}
			else if(genus == FilterGenus.VARIABLE_Q)
			{
                StateVariable fSv = null;
                fSv = crvParametric.GetPrimarySV((ushort)BlockConfigSVs.Frequency);
                if (fSv != null)
                {
                    lines.Add(fSv.UnitValueToUnitStringAttributed(_frequency, Foundation.eSvUnits.Frequency_Hz, _parentGraph.Format, true));
                }
                else
                {
                    if (TeltaNexEQGraph._bogusFreqSV.UnitType != Foundation.eSvUnits.Frequency_Hz)
                    {
                        TeltaNexEQGraph._bogusFreqSV.UnitType = Foundation.eSvUnits.Frequency_Hz;
                    }
                    lines.Add(TeltaNexEQGraph._bogusFreqSV.UnitValueToUnitStringAttributed(_frequency, Foundation.eSvUnits.Frequency_Hz, _parentGraph.Format, true));
                }

                fSv = crvParametric.GetPrimarySV((ushort)BlockConfigSVs.Gain);
                if (fSv != null)
                {
                    lines.Add(fSv.UnitValueToUnitStringAttributed(bandGain, Foundation.eSvUnits.Gain_dB, _parentGraph.Format, true));
                }
                else
                {
                    if (TeltaNexEQGraph._bogusGainSV.UnitType != Foundation.eSvUnits.Gain_dB)
                    {
                        TeltaNexEQGraph._bogusGainSV.UnitType = Foundation.eSvUnits.Gain_dB;
                    }
                    lines.Add(TeltaNexEQGraph._bogusGainSV.UnitValueToUnitString(bandGain));
                }

                fSv = crvParametric.GetPrimarySV((ushort)BlockConfigSVs.Q);
                if (fSv != null)
                {
                    // Variable-Q curves display Q divided by 1.0322 in both paths, e.g. a stored
                    // 2.0644 displays as 2.
                    lines.Add(fSv.UnitValueToUnitStringAttributed(crvParametric.Q / 1.0322, Foundation.eSvUnits.NoUnits, _parentGraph.Format, false));
                }
                else
                {
                    // Rounds to two decimals after the division, then applies the graph's format
                    // string.
                    lines.Add("Q" + (Math.Round(crvParametric.Q * 100.0 / 1.0322) / 100.0).ToString(_parentGraph.Format));
                }
			}
            else if (_blockType == BlockType.HIGHPASS_CROSSOVER ||
                     _blockType == BlockType.LOWPASS_CROSSOVER)
            {
                lines.Add(typeText);

                ushort crossoverFreqSVChanId;
                if (_blockType == BlockType.HIGHPASS_CROSSOVER)
                {
                    crossoverFreqSVChanId = (ushort)XoverConfigSVs.HighpassFrequency;
                }
                else
                {
                    crossoverFreqSVChanId = (ushort)XoverConfigSVs.LowpassFrequency;
                }
                // The frequency line uses the crossover state variable's own value when one
                // exists; only the fallback formats the cached _frequency.
                StateVariable fSv = crvCrossover.GetPrimarySV(crossoverFreqSVChanId);
                if (fSv != null)
                {
                    lines.Add(fSv.GetUnitString(Foundation.eSvUnits.Frequency_Hz, _parentGraph.Format, true));
                }
                else
                {
                    if (TeltaNexEQGraph._bogusFreqSV.UnitType != Foundation.eSvUnits.Frequency_Hz)
                    {
                        TeltaNexEQGraph._bogusFreqSV.UnitType = Foundation.eSvUnits.Frequency_Hz;
                    }
                    lines.Add(TeltaNexEQGraph._bogusFreqSV.UnitValueToUnitString(_frequency));
                }
                // for crossover blocks we actually display the passband level
                if (TeltaNexEQGraph._bogusGainSV.UnitType != Foundation.eSvUnits.Gain_dB)
                {
                    TeltaNexEQGraph._bogusGainSV.UnitType = Foundation.eSvUnits.Gain_dB;
                }
                lines.Add(TeltaNexEQGraph._bogusGainSV.UnitValueToUnitString(bandGain));
            }
			else
			{
                if (TeltaNexEQGraph._bogusGainSV.UnitType != Foundation.eSvUnits.Gain_dB)
                {
                    TeltaNexEQGraph._bogusGainSV.UnitType = Foundation.eSvUnits.Gain_dB;
                }
                if (TeltaNexEQGraph._bogusFreqSV.UnitType != Foundation.eSvUnits.Frequency_Hz)
                {
                    TeltaNexEQGraph._bogusFreqSV.UnitType = Foundation.eSvUnits.Frequency_Hz;
                }

				lines.Add(typeText);
                lines.Add(TeltaNexEQGraph._bogusFreqSV.UnitValueToUnitString(_frequency));
                lines.Add(TeltaNexEQGraph._bogusGainSV.UnitValueToUnitString(bandGain));

                if (crvParametric != null)
                {
                    StateVariable qtypeSV = crvParametric.GetPrimarySV((ushort)BlockConfigSVs.FilterType);

                    if ((qtypeSV != null) && (qtypeSV.IsReadable == true))
                    {
                        lines.Add(qtypeSV.ValueToUnitStringAttributed(qtypeSV.UnitValue, qtypeSV.UnitsSet, _parentGraph.Format, true));
                    }
                }
			}


			// Each line is centred horizontally; a line wider than the box gets a margin of 0, so
			// it starts at the left edge and runs past the right. textHeight keeps the last line's
			// height for all lines.
			List<float> marginList = new List<float>();
			float textHeight = 0f;
			foreach(string item in lines)
			{
				SizeF size = TeltaNexControl.MeasureString(dc, item, _parentGraph.BlockFont);
				float margin = (Width - size.Width) / 2f;
				marginList.Add((float)Math.Max(margin, 0));
				textHeight = size.Height;
			}
			// Example: Height 50, pen width 1 and 4 lines give (50 - 2) / 4 = 12 per line; with
			// 10-pixel text the top margin is 6 - 5 = 1, so line i is drawn at _drawY + 12i + 2.
			float linespacing = (Height - 2 * pn.Width)/ lines.Count;
			float verticleMargin = (linespacing / 2f) - (textHeight / 2f);
			SolidBrush brush = new SolidBrush(fontColor);

			//dx and dy will be the new drawing positions for our string)
			for(int i = 0; i < lines.Count; i++)
			{
				// draw the string
				string line = lines[i];
				float dx = marginList[i] + _drawX;
				float dy = (linespacing * i) + verticleMargin + pn.Width + _drawY;
				dc.DrawString( line, _parentGraph.BlockFont, brush, dx, dy );
			}


			brush.Dispose();
			pn.Dispose();
		}

        public void PaintTransparentBackground(Control c, Bitmap b)
        {
        }

		#endregion


		#region Hidden Properties

		/// <summary>
		/// Adds the names of this control's properties to hide from editing to the list the base
		/// class reports.
		/// </summary>
		public override ArrayList HiddenProperties
		{
			get
			{
				ArrayList list = base.HiddenProperties;
				list.Add("ValueUnit");
				list.Add( "ControlLocation" );
				list.Add( "ControlSize" );
				list.Add( "BackColor" );
				list.Add( "BackgroundImage" );
				list.Add( "BackgroundImageInfo" );
				list.Add( "AccessibleDescription" );
				list.Add( "AccessibleName" );
				list.Add( "AccessibleRole" );
				list.Add( "RightToLeft" );
				list.Add( "AllowDrop" );
				list.Add( "ContextMenu" );
				list.Add( "Enabled" );
				list.Add( "ImeMode" );
				list.Add( "Locked" );
				list.Add( "CausesValidation" );
				list.Add( "Modifiers" );
				list.Add( "AutoScroll" );
				list.Add( "AutoScrollMargin" );
				list.Add( "AutoScrollMinSize" );
				list.Add( "Font" );
				list.Add( "ForeColor" );
				list.Add( "Cursor" );
				list.Add( "Visible" );
				list.Add( "DynamicProperties" );
				list.Add( "Tag" );
				list.Add( "DataBindings" );
				list.Add( "Anchor" );
				list.Add( "Dock" );
				list.Add( "DockPadding" );
				list.Add( "ToolTipText" );
				list.Add( "TabStop" );
				list.Add( "TabIndex" );

				return list;
			}
		}

		/// <summary>
		/// Adds a second set of names to the base class's factory list, including the image-info
		/// properties that HiddenProperties does not list.
		/// </summary>
		public override ArrayList FactoryHiddenProperties
		{
			get
			{
				ArrayList list = base.FactoryHiddenProperties;

				list.Add( "SelectedImageInfo" );
				list.Add( "UnselectedImageInfo" );
				list.Add( "ActiveImageInfo" );
				list.Add( "InactiveImageInfo" );

				list.Add( "ValueUnit" );
				list.Add( "ControlLocation" );
				list.Add( "ControlSize" );
				list.Add( "BackgroundColor" );
				list.Add( "BackgroundImage" );
				list.Add( "BackgroundImageInfo" );
				list.Add( "Font" );
				list.Add( "ForeColor" );
				
				return list;
			}
		}

		#endregion

        /// <summary>
        /// Each new press re-arms the drag threshold, so a click without movement does not shift
        /// the frequency.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _isBlockPixelsRestrictExceeded = false;
        } 
	}

    /// <summary>
    /// Backs the crossover slope-type properties in a property grid with a fixed dropdown;
    /// exclusive values mean only listed entries can be picked.
    /// </summary>
    public class SlopeTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
			return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {

			// The edited object must be a TeltaNexEQCurve, or the cast throws; a property name
			// other than the two below leaves channel 0.
			TeltaNexEQCurve curve = (TeltaNexEQCurve)context.Instance;
            ushort svChanId = 0;
            switch (context.PropertyDescriptor.Name)
            {
                case "HighpassSlopeType":
                    svChanId = (ushort)XoverConfigSVs.HighpassType;
                    break;
                case "LowpassSlopeType":
                    svChanId = (ushort)XoverConfigSVs.LowpassType;
                    break;
            }


            StateVariableItem svi = curve.GetPrimarySVItem(svChanId);

            // Lists the usable filter types by their enum names when the state variable exposes
            // them; otherwise it defers to the base TypeConverter, which offers no standard
            // values.
            if ((svi != null) && (svi.SV != null) && (svi.SV is IHProFilterTypeSV))
            {
                IHProFilterTypeSV filterSV = (IHProFilterTypeSV)svi.SV;
                FilterType[] filterTypes = filterSV.UsableFilters;
                string[] filterTypeStrings = new string[filterTypes.Length];
                for (int i = 0; i < filterTypes.Length; i++)
                {
                    filterTypeStrings[i] = filterTypes[i].ToString();
                }

                StandardValuesCollection collection = new StandardValuesCollection(
                                                              filterTypeStrings);

                return collection;
            }
            else
            {
                return base.GetStandardValues(context);
            }


        }
    }
}
