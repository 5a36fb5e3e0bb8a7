/*
 * Draws a ring of segments around the control's centre as a meter that lights segments according
 * to a position from 0 to 1, with low, mid and high colours set by two thresholds. The
 * designer-facing properties check each value and then store it in a nested SegDialGuts object,
 * which holds all geometry and colours and renders the polygons. On each paint, Draw builds an
 * offscreen bitmap and calls DrawFast. DrawFast gets the position from the attached state
 * variables through CalculatePositions, or uses full scale in design mode, and passes it to
 * SegDialGuts.Draw. Threshold strings become fractions of the position range whenever they are set
 * or the state variable min/max changes. WriteProperties and ReadProperties save and restore the
 * settings through a Hashtable.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Controls
{
	/// <summary>
	/// Summary description for TeltaNexSegDial.
	/// </summary>
    [Description("Segmented Dial Control")]
    [TeltaNexControlAttribute()]
    [ToolboxName("Meter - Segmented Dial")]
    [ToolboxOrder(62)]
    [ToolboxBitmap(typeof(resfinder), "TELTANEX.VALRIBEX.Controls.Images.SegDial.bmp")]  
    [Designer(typeof(TeltaNexBaseDesigner))]
    public class TeltaNexSegDial : TeltaNexMeterBase, IDrawFastControl
	{
		/// <summary>
		/// All the segmented dial drawing code is in here
		/// </summary>
		double m_MeterPosition;
		/// <summary>
		/// Holds every geometry, colour and threshold value; the control's properties read and
		/// write it, and DrawFast renders through it.
		/// </summary>
		SegDialGuts m_guts;
		bool m_antiAliasing = true;

//---------------------------------------------------------------------------------
		private string m_Sec2ThValue = "";
		/// <summary>
		/// Together with m_Sec2ThValue, holds the threshold as a unit string after localisation and
		/// validation; in gain reduction mode the stored form carries a leading '-'.
		/// </summary>
		private string m_Sec3ThValue = "";

		/// <summary>
		/// m_guts must be created here before any property that reads it runs, because almost every
		/// property getter and setter dereferences it.
		/// </summary>
		public TeltaNexSegDial()
		{
			// define transter style
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true); // must redraw to prevent artifacts when contol is resized

			// remove standard tab-stop
			this.TabStop = false;

			// background transparent
			BackColor = Color.Transparent;
			
			// define compatibility for drop operations
			_controlType = eControlCompatibility.Numeric | eControlCompatibility.ReadOnly;
			// define morphing compatibility
			_SupportedMorphTypes = new Type[]{ typeof( TeltaNexSegMeter ), typeof( TeltaNexSegMeter2 ), typeof( TeltaNexGradMeter ), typeof( TeltaNexFastMeter ), typeof( TeltaNexLabel ) };

			// initialize guts
			m_guts = new SegDialGuts();

			// size of guts
			m_guts.Height = 100;
			// Placeholder size for the guts; OnSizeChanged copies the control's real Height and
			// Width into it whenever the control is resized.
			m_guts.Width = 100;

                // slightly larger initial size to show off the more rectangular default for this control
			    if( TeltaNexControl.CreatingControlOnCCPanel )
				    Size = new Size( 124, 124 );
			    else
				    Size = new Size( 124, 124 );

            HelpLink = "Meter_Segmented_Dial.htm";
		}
        
        /// <summary>
        /// Version
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public override double Version
        {
            get
            {
                // WriteProperties stores this under the "Version" key.
                return 2;
            }
        }
        
		/// <summary>
		/// HappyClassName
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public override string HappyClassName
		{
			get{ return "Meter - Segmented Dial"; }
		}

		//------------------------------------------------------
		/// <summary>
		/// Outer Radius
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(240), DisplayName("Outer Radius"),
		Description("The Outer Radius is the radial fractional position of the outermost portion of the segments.")]
		[DefaultValue( 1.0 ), TypeConverter( typeof( PercentDblConverter ) )]
		public double OuterRadius
		{
			get{ return m_guts.OuterRadius; }

			// Values that are not above the current InnerRadius, or that exceed 1, are dropped
			// with no error. For example, with InnerRadius 0.6, setting 0.5 keeps the old value
			// and setting 1.0 is accepted. To shrink both radii, set InnerRadius first.
			set
			{
				// sanity check
				if( ( value > m_guts.InnerRadius ) && ( value <= 1 ) )
				{
					m_guts.OuterRadius = value;
					InvalidateEx();
				}
			}
		}
		//------------------------------------------------------
		/// <summary>
		/// Inner Radius
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(250), DisplayName("Inner Radius"),
		Description("The Inner Radius is the radial fractional position of the innermost portion of the segments.")]
		[DefaultValue( 0.6 ), TypeConverter( typeof( PercentDblConverter ) )]
		public double InnerRadius
		{
			get{ return m_guts.InnerRadius; }

			// Mirrors the OuterRadius check: the value must stay below OuterRadius and be at least
			// 0, or it is ignored. For example, to go from 1.0/0.6 to 0.5/0.3, InnerRadius must be
			// lowered before OuterRadius, or the OuterRadius setter rejects 0.5.
			set
			{
				// sanity check
				if( ( value < m_guts.OuterRadius ) && ( value >= 0 ) )
				{
					m_guts.InnerRadius = value;
					InvalidateEx();
				}
			}
		}
		
		//------------------------------------------------------
		/// <summary>
		/// Starting Angle
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(260), DisplayName("Starting Angle"),
		Description("The Starting Angle is the clockwise angle, in degrees, where 0 is straight up.")]
		[DefaultValue( -135.0 )]
		public double StartAngle
		{
			get{ return m_guts.StartAngle; }

			// The angle must lie in -180..180, and the segment angle that results must be
			// positive, or nothing changes. With EndAngle 135, 12 segments and separation 2, a
			// start of -135 gives (270 - 22) / 12 ≈ 20.67 degrees and is accepted. A start of 120
			// gives (15 - 22) / 12 < 0 and is rejected.
			set
			{
				// sanity check
				if( ( value >= -180 ) && ( value <= 180 ) )
				{
					// Works out the segment angle with the candidate value before anything is
					// stored, so a rejected value leaves every angle in m_guts unchanged.
					double newSegAngle = m_guts.CalculateSegAngle( m_guts.NumSegs, value, m_guts.EndAngle, m_guts.SepAngle );
					
					if( newSegAngle > 0 )
					{
						m_guts.StartAngle = value; 
						
						m_guts.SegAngle = newSegAngle;

						InvalidateEx();
					}
				}
			}
		}
		
		//------------------------------------------------------
		/// <summary>
		/// Ending Angle
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(265), DisplayName("Ending Angle"),
		Description("The Starting Angle is the clockwise angle, in degrees, where 0 is straight up.")]
		[DefaultValue( 135.0 )]
		public double EndAngle
		{
			get{ return m_guts.EndAngle; }

			// Same rule as StartAngle with the roles swapped: range -180..180, and the segment
			// angle computed with the new end angle must be positive before EndAngle and SegAngle
			// are both updated.
			set
			{
				// sanity check
				if( ( value >= -180 ) && ( value <= 180 ) )
				{
					double newSegAngle = m_guts.CalculateSegAngle( m_guts.NumSegs, m_guts.StartAngle, value, m_guts.SepAngle );
					
					if( newSegAngle > 0 )
					{
						m_guts.EndAngle = value; 
						
						m_guts.SegAngle = newSegAngle;

						InvalidateEx();
					}
				}
			}
		}
		//------------------------------------------------------
		/// <summary>
		/// Separation Angle
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(270), DisplayName("Separation Angle"),
		Description("The Separation Angle is the angle, in degrees, separating each segment.")]
		[DefaultValue( 2.0 )]
		public double SeperationAngle
		{
			get{ return m_guts.SepAngle; }

			// Zero is excluded and 45 is the upper limit. With 12 segments over 270 degrees, a
			// separation of 25 needs 275 degrees of gaps, which gives a negative segment angle, so
			// it is rejected.
			set
			{
				// sanity check
				if( ( value > 0 ) && ( value <= 45 ) )
				{
					double newSegAngle = m_guts.CalculateSegAngle( m_guts.NumSegs, m_guts.StartAngle, m_guts.EndAngle, value );
					
					if( newSegAngle > 0 )
					{
						m_guts.SepAngle = value; 
						
						m_guts.SegAngle = newSegAngle;

						InvalidateEx();
					}
				}
			}
		}

		//------------------------------------------------------
		/// <summary>
		/// Segment count
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(290), DisplayName("Segment Count"),
		Description("This is the number of segments in the display.")]
		[DefaultValue( 12 )]
		public int SegmentCount
		{
			get{ return m_guts.NumSegs; }

			// Count must be 1..360 and must leave room for the gaps. Over 270 degrees with
			// separation 2, 100 segments gives (270 - 198) / 100 = 0.72 and is accepted. 136
			// segments gives (270 - 270) / 136 = 0 and is rejected.
			set
			{
				// sanity check
				if( ( value > 0 ) && ( value <= 360 ) )
				{
					double newSegAngle = m_guts.CalculateSegAngle( value, m_guts.StartAngle, m_guts.EndAngle, m_guts.SepAngle );
					
					if( newSegAngle > 0 )
					{
						m_guts.NumSegs = value; 
						
						m_guts.SegAngle = newSegAngle;
						
						InvalidateEx();
					}
				}
			}
		}
		//------------------------------------------------------
		/// <summary>
		/// Off Color
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(300), DisplayName("Off Color"),
		Description("This is the color of 'off' Segments.")]
		[DefaultValue( typeof(Color), "Black" )]
		public Color OffColor
		{
			// Returns BaseOffColor, so while the state variable is unreadable this reports the
			// fixed grey that StateVariableAccessChanged sets, not the colour last assigned.
			get{ return m_guts.BaseOffColor; }

			set
			{
				// Both fields are set: OffColor is the stored choice and the blend colour in Draw,
				// and BaseOffColor is what fully-off segments use.
				m_guts.OffColor = value;
				m_guts.BaseOffColor = value;
				InvalidateEx();
			}
		}

		//------------------------------------------------------
		/// <summary>
		/// Segment Border Color
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(340), DisplayName("Segment Border Color"),
		Description("This is the border color for each Segment.")]
		[DefaultValue( typeof(Color), "Gray" )]
		public Color SegBorderColor
		{
			get{ return m_guts.SegBorderColor; }

			set
			{
				m_guts.SegBorderColor = value;
				InvalidateEx();
			}
		}
		//------------------------------------------------------
		/// <summary>
		/// Section 0 Color
		/// </summary>
		[Obsolete]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public Color Section0Color
		{
			// Reads always return black and writes are discarded; the property is hidden from the
			// designer and serialisation.
			get{ return Color.Black; }
			set{ }
		}

		//------------------------------------------------------
		/// <summary>
		/// Section 1 Color
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(330), DisplayName("Low Color"),
		Description("The color of the lower section.")]
		[DefaultValue( typeof(Color), "Lime" )]
		public Color Section1Color
		{
			get{ return m_guts.Sec1Color; }
			// Assigning Transparent is ignored and the previous colour stays; the same holds for
			// the Mid and High colours.
			set{ if (value != Color.Transparent) { m_guts.Sec1Color = value; InvalidateEx(); } }
		}
		//------------------------------------------------------
		/// <summary>
		/// Section 2 Color
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(320), DisplayName("Mid Color"),
		Description("The color of the middle section.")]
		[DefaultValue( typeof(Color), "Yellow" )]
		public Color Section2Color
		{
			get{ return m_guts.Sec2Color; }
			set{ if (value != Color.Transparent) { m_guts.Sec2Color = value; InvalidateEx(); } }
		}

		//------------------------------------------------------
		/// <summary>
		/// Section 3 Color
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(310), DisplayName("High Color"),
		Description("The color of the uppermost section.")]
		[DefaultValue( typeof(Color), "OrangeRed" )]
		public Color Section3Color
		{
			get{ return m_guts.Sec3Color; }
			set{ if (value != Color.Transparent) { m_guts.Sec3Color = value; InvalidateEx(); } }
		}

		/// <summary>
		/// Section 3 Threshold
		/// </summary>
		[Category("\t\t\t\tMeter"), PropertyOrder(360), DisplayName("High Threshold"),
		Description( "The value at which the upper section ends and the mid section begins." )]
		[DefaultValue( "" )]
		public string Sec3ThValue
		{
			// In gain reduction mode a leading '-' is removed for display, so the setter's added
			// sign round-trips: entering "6" stores "-6" and shows "6" again.
			get
			{
				// add '-' for visual display only
				if( m_GainReduction && !String.IsNullOrEmpty( m_Sec3ThValue ) )
					if( m_Sec3ThValue.StartsWith( "-" ) )
						return m_Sec3ThValue.Remove( 0, 1 );
					else
						return m_Sec3ThValue;
				else
					return m_Sec3ThValue;
			}
			// Steps: localise, add '-' in gain reduction mode, validate; then turn the stored
			// string into a fraction for the guts. A validation failure exits before the fraction
			// or the redraw is touched.
			set
			{
                try
                {
                    if (NeedsLocalization) value = LocalizeUnitString(value);

					// add '-' for visual display only
					if( m_GainReduction && !String.IsNullOrEmpty( value ) )
						if( !value.StartsWith( "-" ) )
							value = "-" + value;
 
                    // validate value string
					m_Sec3ThValue = SVStringValidate( value );
                }
                catch( TELTANEX.VALRIBEX.Storage.svException e ) 
                {
                    // In design mode a warning dialog object is built with the exception message;
                    // at run time the error goes to the event log instead.
                    if (this.DesignMode)
                    {
                        new global::Utilities.Dialog<global::Utilities.Answer>(global::Utilities.DialogType.WarningOkCancel, "Error: Invalid string format", e.Message, global::Utilities.Answer.Cancel );
                    }
                    else
                    {
                        global::EventLog.TeltaNexLog.Log( 0, global::EventLog.logType.Error, global::EventLog.logCategory.UserInterface, global::EventLog.logPriority.Normal, 
                            DateTime.Now, "SegMeter HighThresh Set Error", e.Message );
                    }
                    // Leaves m_Sec3ThValue and m_guts.Sec3Threshold as they were before the failed
                    // assignment.
                    return;
                }
				
                //----------------------------------------------
				double posValRange = (float)( m_MaxPosition - m_MinPosition );

				// The fraction is (position - min) / (max - min); with min 0 and max 100, a
				// threshold at position 75 gives 0.75. An empty string or a range that is not
				// positive leaves the previous fraction, which starts at 0.75 in the guts.
				if( ( posValRange > 0 ) && ( !String.IsNullOrEmpty( m_Sec3ThValue) ) )
				{
					double val = SVStrToVal( m_Sec3ThValue );
					double tmpPosition = SVValToPos( val );
					m_guts.Sec3Threshold = (float)( ( tmpPosition - m_MinPosition ) / posValRange );
				}

				InvalidateEx();
			}
		}

//---------------------------------------------------------------------------------
		/// <summary>
		/// Section 2 Threshold
		/// </summary>
	    [Category("\t\t\t\tMeter"), PropertyOrder(370), DisplayName("Mid Threshold"),
        Description("The value at which the mid section ends and the lower section begins.")]
		[DefaultValue( "" )]
		public string Sec2ThValue
		{
			get
			{
                // add '-' for visual display only
				if( m_GainReduction && !String.IsNullOrEmpty( m_Sec2ThValue ) )
					if( m_Sec2ThValue.StartsWith( "-" ) )
						return m_Sec2ThValue.Remove( 0, 1 );
					else
						return m_Sec2ThValue;
				else
					return m_Sec2ThValue;
			}
			// Same steps as Sec3ThValue: localise, add the gain reduction sign, validate, then map
			// to a fraction for m_guts.Sec2Threshold.
			set
			{
                try
                {
                    if (NeedsLocalization) value = LocalizeUnitString(value);

					// add '-' for visual display only
					if( m_GainReduction && !String.IsNullOrEmpty( value ) )
						if( !value.StartsWith( "-" ) )
							value = "-" + value;
                        
                    // An svException from validation jumps to the catch, so m_Sec2ThValue keeps
                    // its previous value.
                    m_Sec2ThValue = SVStringValidate( value );
                }
                catch( TELTANEX.VALRIBEX.Storage.svException e ) 
                {
                    if (this.DesignMode)
                    {
                        new global::Utilities.Dialog<global::Utilities.Answer>(global::Utilities.DialogType.WarningOkCancel, "Error: Invalid string format", e.Message, global::Utilities.Answer.Cancel );
                    }
                    else
                    {
                        global::EventLog.TeltaNexLog.Log( 0, global::EventLog.logType.Error, global::EventLog.logCategory.UserInterface, global::EventLog.logPriority.Normal, 
                            DateTime.Now, "SegMeter MidThresh Set Error", e.Message );
                    }
                    // Skips the fraction update and the redraw, so the dial keeps its previous mid
                    // threshold.
                    return;
                }
				
                //----------------------------------------------
				double posValRange = (float)( m_MaxPosition - m_MinPosition );

				// Same mapping as the high threshold; the fraction starts at 0.5 in the guts until
				// a non-empty string is set and the range is positive.
				if( ( posValRange > 0 ) && ( !String.IsNullOrEmpty( m_Sec2ThValue) ) )
				{
					double val = SVStrToVal( m_Sec2ThValue );
					double tmpPosition = SVValToPos( val );
					m_guts.Sec2Threshold = (float)( ( tmpPosition - m_MinPosition ) / posValRange );
				}
				InvalidateEx();
			}
		}

		//--- Appearance -------------------------------------------------------
		/// <summary>
		/// BackColor
		/// </summary>
		[Category("\t\t\t\t\tAppearance"), PropertyOrder(200), DisplayName("Background Color"),
		Description("The background color for the Meter.")]
		[DefaultValue( typeof(Color), "Transparent" ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;  
			}
			set
			{
				base.BackColor = value;  
			}
		}
//---------------------------------------------------------------------------------
		/// <summary>
		/// Whether or not to draw with antialiasing (more pleasing but slower)
		/// </summary>
		[Category("\t\t\t\t\tAppearance"), PropertyOrder(230), DisplayName("Anti-Aliasing"),
		Description("Whether or not to draw with anti-aliasing.")]
		[DefaultValue( true )]
		public bool AntiAliasing
		{
			get{ return m_antiAliasing; }

			set
			{
				// Takes effect on the next DrawFast, which picks the smoothing mode from this flag
				// on every draw.
				m_antiAliasing = value;
				InvalidateEx();
			}
		}
//---------------------- Position ----------------------
		/// <summary>
		/// ControlSize overide
		/// </summary>
		[DefaultValue( typeof( System.Drawing.Size ), "100,100" ) , TeltaNexCopyPasteProperty(false)]
		public override Size ControlSize
		{
			get
			{
				return base.ControlSize;
			}
			set
			{
				base.ControlSize = value;
			}
		}
	  
        //---------------------- Body ----------------------
		/// <summary>Position</summary>
		[Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public double Position
		{
			// Not clamped here, and DrawFast overwrites m_MeterPosition on every draw, so a value
			// set here lasts only until the next paint.
			get{ return m_MeterPosition; }
			set
			{
				//value must be between 0 and 1
				m_MeterPosition = value;
				InvalidateEx();
			}
		}

		/// <summary>
		/// Clears each item's Tag and pushes its value through StateVariableValueChanged, then
		/// recomputes the position. The base handler runs only when e is not null, so this can be
		/// called with null just to refresh.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			// Force a state variable update
			foreach ( StateVariableItem svIt in _StateVariableItems )
			{
				svIt.Tag = (Boolean)false;
				StateVariableValueChanged( svIt.OBJ, svIt.svID);
			}

			// Calculate the control's position based on its state variable position
			CalculatePositions();

			// Make sure the base completes the stuff it needs to do
			if (e != null)
				base.OnVisibleChanged( e );
		}

        /// <summary>
        /// deltaSecs is not used; every update tick only requests a redraw.
        /// </summary>
        protected override void UpdateControl(double deltaSecs)
        {
			InvalidateEx();
        }
		
        /// <summary>
        /// Order matters: the background goes into the bitmap first, the dial over it, and the
        /// highlight image last, before the bitmap is copied to the target at the origin.
        /// </summary>
        public override void Draw(Graphics gr)
		{
            // Undo the effects of the extended transparency flag for tooltips
            UndoExTransparentStyle();

			// Draw an opaque background
			Bitmap bmp = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			Graphics graphics = System.Drawing.Graphics.FromImage(bmp);

			DrawBackground( bmp, graphics );

            // DrawFast sets its smoothing mode on the bitmap's Graphics, so anti-aliasing affects
            // only the offscreen image.
            DrawFast( graphics );
            DrawHighlightImage( graphics, bmp, ClientRectangle );

			// Draw with clipping
			gr.DrawImageUnscaled(bmp, 0, 0, Width, Height);

			// The Graphics is disposed before the bitmap it draws into.
			graphics.Dispose();
			bmp.Dispose();
        }

        /// <summary>
        /// Also the IDrawFastControl entry point, so it must set the position itself instead of
        /// relying on Draw. The background image is drawn only at run time, and alert icons go in
        /// the top-right corner.
        /// </summary>
        public void DrawFast(Graphics dc)
        {
			// Determine which value to use for position
			if( DesignMode)
			{
				// Full scale in design mode lights every segment so all section colours show. The
				// last segment falls in the blend branch, where its percent works out to 1, which
				// is full colour.
				m_MeterPosition = 1.0;
			}
			else
				CalculatePositions();

			// Set the antialias property
			if( AntiAliasing )
				dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			else
				dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
    
 			// Draw any background image
			if( !DesignMode)
				DrawFastBackground( dc );

			// Draw the guts
			m_guts.Draw( this, dc, m_MeterPosition );

			// Yellow alert when not connected, red when detached, unless OverrideAlert hides both.
			if( !OverrideAlert )
			{
				if ( _controlAttachMode == ControlAttachMode.NotConnected )
					dc.DrawImage( AlertIcon, this.Width - AlertIcon.Width, 0 );

				// catch detaching controls
				if ( _controlAttachMode == ControlAttachMode.Detached )
					dc.DrawImage( AlertIconRed, this.Width - AlertIcon.Width, 0 );
			}
        }

        /// <summary>
        /// Converts both threshold strings into the primary state variable's current units. Only
        /// the strings change here; the fractions already in m_guts are kept until the next
        /// StateVariableMinMaxChanged.
        /// </summary>
        protected override void ValueUnitChanged()
        {
            base.ValueUnitChanged();

            // convert Threshold values to current units
            StateVariable primarySV = GetPrimarySV();
            if (primarySV != null)
            {
                eSvUnits units = GetSVUnits(primarySV);
				
				if( !String.IsNullOrEmpty( m_Sec2ThValue) )
					m_Sec2ThValue = primarySV.ConvertUnitStringTo(m_Sec2ThValue, units, Format);
				if( !String.IsNullOrEmpty( m_Sec3ThValue) )
					m_Sec3ThValue = primarySV.ConvertUnitStringTo(m_Sec3ThValue, units, Format);

                // refresh if we're in the control panel
                if (InCustomControlPanel && DesignMode)
                {
					// The property grid is refreshed only when editing inside the custom control
					// panel in design mode.
					RefreshPropertyGrid( "Sec2ThValue" );
					RefreshPropertyGrid( "Sec3ThValue" );
                }
             }
        }

		/// <summary>
		/// Three cases: with no items the position is 0. With a value assembly and Attached mode,
		/// each item's stateCache goes through the composite translator and then UnitValToPos.
		/// Otherwise the primary item's stateCache is used as is. The result is then mapped to 0..1
		/// with UnitPosToRelativePos and flipped in gain reduction mode.
		/// </summary>
		protected void CalculatePositions()
		{
			double tmpPosition = 0;

			if( ( _StateVariableItems != null ) && ( _StateVariableItems.Count > 0 ) )
			{
				// If the control is in composite mode (more than one attachment) we need to compute the position
				// from a group of state variables;
				if( ( m_ValueAssem != null ) && ( ControlAttachMode == ControlAttachMode.Attached ) )
				{
					// One slot per attached item, in the same order as _StateVariableItems.
					double[] transValues = new double[ _StateVariableItems.Count ];
					for( int i = 0; i < _StateVariableItems.Count; i++ )
					{
						StateVariableItem item = _StateVariableItems[i];

						// Copy the values into the comountTranslator parameter array
						transValues[ i ] = item.stateCache;

						// reset the update tag
						item.Tag = (Boolean)false;
					}

					// Call the composite translator to obtain the values
					object[] paramObj = new object[ 1 ];
	                // The double[] is wrapped in an object[] so reflection passes it as the single
	                // parameter rather than one argument per element.
	                paramObj[ 0 ] = transValues;

					// obtain the composite translator value
					tmpPosition = (double)m_ValueAssem._method.Invoke( m_ValueAssem._inst, paramObj );

					// The translator's result is converted with UnitValToPos; without a primary
					// state variable the position falls back to 0.
					StateVariable primarySV = GetPrimarySV();
					if( primarySV != null )
						tmpPosition = primarySV.UnitValToPos( tmpPosition );
					else
						tmpPosition = 0.0;
				}
				else
				{ 
					// Unlike the composite path, stateCache is taken here without any UnitValToPos
					// conversion.
					StateVariableItem primarySVItem = GetPrimarySVItem();
					tmpPosition = primarySVItem.stateCache;
					primarySVItem.Tag = (Boolean)false;
				}
			}

			// calculate the position in terms of min/max valueunit position
			tmpPosition = UnitPosToRelativePos( tmpPosition );

			// Inverts the fill: a relative position of 0.3 becomes 0.7.
			if( m_GainReduction )
				tmpPosition = 1.0f - tmpPosition;

			m_MeterPosition = tmpPosition;
		}

		/// <summary>
		/// Calls the min/max handler twice before the base attach; each call recomputes both
		/// threshold fractions from the stored strings.
		/// </summary>
		public override void Attached()
		{
				StateVariableMinMaxChanged(eSvChangeType.SetVarMax);
				StateVariableMinMaxChanged(eSvChangeType.SetVarMin);
				base.Attached();
		}

		/// <summary>
		/// Unreadable state variables grey the control and switch fully-off segments to RGB
		/// 120,120,120; readable ones restore BaseOffColor from OffColor.
		/// </summary>
		public override void StateVariableAccessChanged()
		{
			base.StateVariableAccessChanged ();
			Greyed = !IsReadable;
			if( IsReadable )
				m_guts.BaseOffColor = m_guts.OffColor;
			else
				m_guts.BaseOffColor = Color.FromArgb( 120, 120, 120);
		}

		/// <summary>
		/// Rebuilds both threshold fractions from the stored strings using the current min and max
		/// positions. It returns with nothing changed when there is no primary state variable, and
		/// keeps old fractions when the range is not positive or a string is empty.
		/// </summary>
		public override void StateVariableMinMaxChanged( eSvChangeType type )
		{
			base.StateVariableMinMaxChanged (type);
			StateVariable primarySV = GetPrimarySV();

			if( primarySV == null )
				return;

			double posValRange = (float)( m_MaxPosition - m_MinPosition );
			if( posValRange > 0 )
			{
				if( !String.IsNullOrEmpty( m_Sec3ThValue) )
				{
					double val = SVStrToVal( m_Sec3ThValue );
					double tmpPosition = SVValToPos( val );
					m_guts.Sec3Threshold = (float)( ( tmpPosition - m_MinPosition ) / posValRange );
				}
		
				if( !String.IsNullOrEmpty( m_Sec2ThValue) )
				{
					double val = SVStrToVal( m_Sec2ThValue );
					double tmpPosition = SVValToPos( val );
					m_guts.Sec2Threshold = (float)( ( tmpPosition - m_MinPosition ) / posValRange );
				}
			}			
		}
		
        /// <summary>
        /// The base handler runs first, then the guts take the new size so Draw centres the ring in
        /// the current client area.
        /// </summary>
        protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			m_guts.Height = this.Height;
			m_guts.Width = this.Width;
		}
        
        public override ArrayList HiddenProperties
        {
            get
            {
                // Starts from the base list and appends these names.
                ArrayList hides = base.HiddenProperties;
                hides.Add("AccessibleDescription");
                hides.Add("AccessibleName");
                hides.Add("AccessibleRole");
                hides.Add("RightToLeft");
                hides.Add("AllowDrop");
                hides.Add("ContextMenu");
                hides.Add("Enabled");
                hides.Add("ImeMode");
                hides.Add("Locked");
                hides.Add("CausesValidation");
                hides.Add("Modifiers");
                hides.Add("AutoScroll");
                hides.Add("AutoScrollMargin");
                hides.Add("AutoScrollMinSize");
                hides.Add("Font");
                hides.Add("ForeColor");
                hides.Add("Position");
                hides.Add( "Cursor" );
                hides.Add("Visible");
                hides.Add("DynamicProperties");
                hides.Add("Tag");
                hides.Add("DataBindings");
                hides.Add("Anchor");
                hides.Add("Dock");
                hides.Add("DockPadding");
                hides.Add("BackgroundImage");
                hides.Add("BackgroundImageInfo");
                hides.Add("TabStop");
                hides.Add("TabIndex");
                hides.Add("TabStopUser");
                hides.Add("TabIndexUser");

                return hides;
            }
        }

   //---------------------------------- Attributes --------------------------------------
		/// <summary>
		/// Writes me
		/// </summary>
		/// <param name="h"></param>
		public override void WriteProperties(Hashtable h)
		{
			// The base writes its entries first. Hashtable.Add throws if a key already exists, so
			// the keys here must not repeat any key the base writes.
			base.WriteProperties(h);

			h.Add("OuterRadius", m_guts.OuterRadius.ToString() );
			h.Add("InnerRadius", m_guts.InnerRadius.ToString() );
			h.Add("StartAngle", m_guts.StartAngle.ToString() );
			h.Add("SepAngle", m_guts.SepAngle.ToString() );
			// SegAngle is saved, but EndAngle is not: a read works it out from the other angles and
			// the count. On read, the stored SegAngle is used without recomputation.
			h.Add("SegAngle", m_guts.SegAngle.ToString() );
			h.Add("NumSegs", m_guts.NumSegs.ToString());
			
			h.Add("OffColor", global::Utilities.Safe.FromColor( m_guts.OffColor ) );
			h.Add("SegBorder", global::Utilities.Safe.FromColor( m_guts.SegBorderColor ) );

			h.Add("Sec1Color", global::Utilities.Safe.FromColor( m_guts.Sec1Color) );
			h.Add("Sec2Color", global::Utilities.Safe.FromColor( m_guts.Sec2Color ) );
			h.Add("Sec3Color", global::Utilities.Safe.FromColor( m_guts.Sec3Color ) );
			
			// The threshold strings are saved, not the fractions; the fractions are rebuilt from
			// the strings once min/max information is available.
			h.Add("Sec2Threshold", FormatInCurrentLocale( m_Sec2ThValue ) );
			h.Add("Sec3Threshold", FormatInCurrentLocale( m_Sec3ThValue ) );

			h.Add("AntiAliasing", m_antiAliasing.ToString() );

            h.Add("Version", Version.ToString());
		}
		
        /// <summary>
        /// Reads me
        /// </summary>
        /// <param name="h"></param>
        public override void ReadProperties(Hashtable h)
		{
            // Reads the keys that WriteProperties wrote, after the base has read its own. Values
            // go straight into m_guts, so none of the property setters' range checks apply here.
            base.ReadProperties(h);

			m_guts.OuterRadius = global::Utilities.Safe.ToDouble(h[ "OuterRadius"], m_guts.OuterRadius);
			m_guts.InnerRadius = global::Utilities.Safe.ToDouble(h[ "InnerRadius"], m_guts.InnerRadius);
			m_guts.StartAngle = global::Utilities.Safe.ToDouble(h[ "StartAngle"], m_guts.StartAngle);
			m_guts.SepAngle = global::Utilities.Safe.ToDouble(h[ "SepAngle"], m_guts.SepAngle);
			m_guts.SegAngle = global::Utilities.Safe.ToDouble(h[ "SegAngle"], m_guts.SegAngle);
			m_guts.NumSegs = global::Utilities.Safe.ToInt(h[ "NumSegs"], m_guts.NumSegs);
			// Rebuilds the end angle from the saved pieces: with start -135, 12 segments of 20.667
			// and separation 2, it gives -135 + 248 + 22 = 135.
			m_guts.EndAngle = m_guts.StartAngle + m_guts.NumSegs * m_guts.SegAngle + (m_guts.NumSegs - 1) * m_guts.SepAngle;
			
			// Only OffColor is restored here; BaseOffColor, which fully-off segments and the
			// OffColor getter use, changes only through the OffColor setter or
			// StateVariableAccessChanged.
			m_guts.OffColor = global::Utilities.Safe.ToColor(h[ "OffColor"], m_guts.OffColor);
			m_guts.SegBorderColor = global::Utilities.Safe.ToColor(h[ "SegBorder"], m_guts.SegBorderColor);

			m_guts.Sec1Color = global::Utilities.Safe.ToColor(h[ "Sec1Color" ], m_guts.Sec1Color);
			m_guts.Sec2Color = global::Utilities.Safe.ToColor(h[ "Sec2Color" ], m_guts.Sec2Color);
			m_guts.Sec3Color = global::Utilities.Safe.ToColor(h[ "Sec3Color" ], m_guts.Sec3Color);

			// The strings are assigned directly, with no sign handling, validation or fraction
			// update; the fractions are recomputed by StateVariableMinMaxChanged, for example from
			// Attached.
			m_Sec2ThValue = global::Utilities.Safe.ToString( h["Sec2Threshold"], m_Sec2ThValue);
			m_Sec3ThValue = global::Utilities.Safe.ToString( h["Sec3Threshold"], m_Sec3ThValue);

			m_antiAliasing = global::Utilities.Safe.ToBool(h[ "AntiAliasing"], m_antiAliasing);
		}

        /// <summary>
        /// Morph
        /// </summary>
        /// <param name="srcCtrl"></param>
        public override void MorphMe(TeltaNexControl srcCtrl)
        {
            // After the base copies state from the source control, the background is forced back
            // to transparent.
            base.MorphMe( srcCtrl );

            BackColor = Color.Transparent;
        }

		#region SegDialGuts
		/// <summary>
		/// This holds the actual code for drawing the guts of the control
		/// </summary>
		internal class SegDialGuts 
		{
			//externally set members
			private int m_height;
			private int m_width;

			/// <summary>
			/// Radii are fractions of half the smaller of Width and Height. Angles are in degrees,
			/// clockwise, with 0 pointing up.
			/// </summary>
			private double m_OuterRadius;
			private double m_InnerRadius;
			private double m_StartAngle;
			private double m_EndAngle;
			private double m_SepAngle;
			private double m_SegAngle;
			private int m_NumSegs;

			private Color m_SegBorderColor;
			private Color m_OffColor;
			/// <summary>
			/// BaseOffColor fills fully-off segments; OffColor is the other end of the
			/// partial-segment colour blend.
			/// </summary>
			private Color m_BaseOffColor;

			private Color m_Sec1Color;
			private Color m_Sec2Color;
			private Color m_Sec3Color;

			/// <summary>
			/// Fractions of the position range at which the mid and high sections begin; a value of
			/// -1 switches that section off in Draw.
			/// </summary>
			private double m_Sec2Threshold = 0.50;
			private double m_Sec3Threshold = 0.75;

			/// <summary>
			/// Picks one of two preset sets depending on CreatingControlOnCCPanel, then replaces
			/// the preset segment angle with a computed one. In the panel preset: (270 - 25 × 4) /
			/// 26 ≈ 6.54 degrees. In the other preset: (270 - 11 × 2) / 12 ≈ 20.67 degrees.
			/// </summary>
			public SegDialGuts()
			{
				if( TeltaNexControl.CreatingControlOnCCPanel )
				{
					m_OuterRadius = 1.0;
					m_InnerRadius = 0.75;
					m_StartAngle = -135;
					m_EndAngle = 135.0;
					m_SepAngle = 4.0;
					m_SegAngle = 20.0;
					m_NumSegs = 26;

					m_SegBorderColor = Color.Transparent;
					m_OffColor = Color.Black;
					m_BaseOffColor = Color.Black;

					m_Sec1Color = Color.FromArgb( 0, 225, 0 );
					m_Sec2Color = Color.FromArgb( 225, 225, 0 );
					m_Sec3Color = Color.FromArgb( 225, 0, 0 );
				}
				else
				{
					m_OuterRadius = 1.0;
					m_InnerRadius = 0.6;
					m_StartAngle = -135;
					m_EndAngle = 135.0;
					m_SepAngle = 2.0;
					m_SegAngle = 20.0;
					m_NumSegs = 12;
				
					m_SegBorderColor = Color.Gray;
					m_OffColor = Color.Black;
					m_BaseOffColor = Color.Black;

					m_Sec1Color = Color.Lime;
					m_Sec2Color = Color.Yellow;
					m_Sec3Color = Color.OrangeRed;
				}
			
				m_SegAngle = CalculateSegAngle( m_NumSegs, m_StartAngle, m_EndAngle, m_SepAngle );
			}
		
			/// <summary>
			/// Splits the span after its count - 1 gaps: start -135, end 135, 12 segments,
			/// separation 2 gives (270 - 22) / 12 ≈ 20.67. A count of 0 divides by zero, which in
			/// double arithmetic yields infinity or NaN rather than an exception.
			/// </summary>
			public double CalculateSegAngle( int count, double startAngle, double endAngle, double sepAngle )
			{
				double valRange = endAngle - startAngle;
				double segmentSepTotal = ( count - 1 ) * sepAngle;
				valRange -= segmentSepTotal;
				double segAngle = valRange / count;
				
				return segAngle;
			}

			/// <summary>
			/// Height
			/// </summary>
			public int Height
			{
				get{ return m_height; }
				set{ m_height = value; }
			}
			/// <summary>
			/// Width
			/// </summary>
			public int Width
			{
				get{ return m_width; }
				set{ m_width = value; }
			}

			/// <summary>
			/// OuterRadius
			/// </summary>
			public double OuterRadius
			{
				get{ return m_OuterRadius; }
				set{ m_OuterRadius = value; }
			}
			/// <summary>
			/// InnerRadius
			/// </summary>
			public double InnerRadius
			{
				get{ return m_InnerRadius; }
				set{ m_InnerRadius = value; }
			}
			/// <summary>
			/// StartAngle
			/// </summary>
			public double StartAngle
			{
				get{ return m_StartAngle; }
				set{ m_StartAngle = value; }
			}
			/// <summary>
			/// EndAngle
			/// </summary>
			public double EndAngle
			{
				get{ return m_EndAngle; }
				set{ m_EndAngle = value; }
			}
			/// <summary>
			/// SepAngle
			/// </summary>
			public double SepAngle
			{
				get{ return m_SepAngle; }
				set{ m_SepAngle = value; }
			}
			/// <summary>
			/// SegAngle
			/// </summary>
			public double SegAngle
			{
				get{ return m_SegAngle; }
				set{ m_SegAngle = value; }
			}
			/// <summary>
			/// NumSegs
			/// </summary>
			public int NumSegs
			{
				get{ return m_NumSegs; }
				set{ m_NumSegs = value; }
			}
			
			/// <summary>
			/// SegBorderColor
			/// </summary>
			public Color SegBorderColor
			{
				get{ return m_SegBorderColor; }
				set{ m_SegBorderColor = value; }
			}
			/// <summary>
			/// OffColor
			/// </summary>
			public Color OffColor
			{
				get{ return m_OffColor; }
				set{ m_OffColor = value; }
			}
			/// <summary>
			/// BaseOffColor
			/// </summary>
			public Color BaseOffColor
			{
				get{ return m_BaseOffColor; }
				set{ m_BaseOffColor = value; }
			}
			/// <summary>
			/// Sec1Color
			/// </summary>
			public Color Sec1Color
			{
				get{ return m_Sec1Color; }
				set{ m_Sec1Color = value; }
			}
			/// <summary>
			/// Sec2Color
			/// </summary>
			public Color Sec2Color
			{
				get{ return m_Sec2Color; }
				set{ m_Sec2Color = value; }
			}
			/// <summary>
			/// Sec3Color
			/// </summary>
			public Color Sec3Color
			{
				get{ return m_Sec3Color; }
				set{ m_Sec3Color = value; }
			}

			/// <summary>
			/// Sec2Threshold
			/// </summary>
			public double Sec2Threshold
			{
				get{ return m_Sec2Threshold; }
				set{ m_Sec2Threshold = value; }
			}
			/// <summary>
			/// Sec3Threshold
			/// </summary>
			public double Sec3Threshold
			{
				get{ return m_Sec3Threshold; }
				set{ m_Sec3Threshold = value; }
			}
			/// <summary>
			/// Draws each segment as a four-corner polygon, starting at StartAngle and stepping by
			/// segment plus separation angle. Each segment's colour depends on where its lower
			/// position sits against the thresholds and against relPosition.
			/// </summary>
			public void Draw( TeltaNexControl cont, Graphics gr, double relPosition )
			{
				if( double.IsNaN( relPosition ) ) 
					relPosition = 0.0;

				int	frameDiameter  = Math.Min( Width, Height );
				Point pntCenter = new Point( Width / 2, Height / 2 );
				
				SolidBrush brBlack = new SolidBrush( Color.Black );
				Pen penFrame = new Pen( brBlack, 1.0f );

				SolidBrush brSeg;
				Color segColor;
				
				PointF[] segPoints = new PointF[4];
				
				if( m_SegBorderColor != Color.Transparent )
				{
					// A non-transparent border colour replaces the default black pen after passing
					// through AdjustColor with greyMatrix.
					brBlack = new SolidBrush( TeltaNexControl.AdjustColor( m_SegBorderColor, TeltaNexControl.greyMatrix ) );
					penFrame = new Pen( brBlack, 1.0f );
				}

				// Adding 90 and subtracting cos and sin turns the "0 is up, clockwise" convention
				// into screen points: 0 gives (cx, cy - r), the top, and 90 gives (cx + r, cy),
				// the right.
				double curSegDegree = m_StartAngle + 90.0;
				double degreeToRadian = Math.PI / 180.0;
				// Each segment covers an equal share of the position range: 8 segments give 0.125
				// each.
				double curSegLowerPos = 1.0 / (double)m_NumSegs;
				double curSegPos = 0;

				for( int i=0; i<m_NumSegs; i++ )
				{
					double ro = (double)( frameDiameter / 2.0 ) * m_OuterRadius;
					double ri = (double)( frameDiameter / 2.0 ) * m_InnerRadius;

					// Calculate the first corner
					segPoints[ 0 ].X = (float)( pntCenter.X - ri * Math.Cos( curSegDegree * degreeToRadian ) );
					segPoints[ 0 ].Y = (float)( pntCenter.Y - ri * Math.Sin( curSegDegree * degreeToRadian ) );
					
					// Calculate the second inner corner
					double nextOuterDegree = curSegDegree + m_SegAngle;
					// Corners 0 and 1 are the inner-circle points at the start and end of the
					// segment's angle.
					segPoints[ 1 ].X = (float)( pntCenter.X - ri * Math.Cos( nextOuterDegree * degreeToRadian ) );
					segPoints[ 1 ].Y = (float)( pntCenter.Y - ri * Math.Sin( nextOuterDegree * degreeToRadian ) );

					// Use the length of the line to calculate the cross point
					double lineLenX = segPoints[ 0 ].X - segPoints[ 1 ].X;
					// The outer corners are placed so the outer edge has the same chord length as
					// the inner edge and is centred on the same middle angle, which makes the
					// segment's sides parallel. With radii 0.6 and 1 and a 20-degree segment, the
					// chord is about 0.208 and asin(0.104) ≈ 5.98 degrees on each side.
					double lineLenY = segPoints[ 0 ].Y - segPoints[ 1 ].Y;
					double lineLen = Math.Sqrt( lineLenX * lineLenX + lineLenY * lineLenY );
					double halfLineLen = lineLen / 2.0;
					double segAngleWithSepRad = Math.Asin( halfLineLen / ro ); // in radians
					double segAngleWithSep = segAngleWithSepRad / degreeToRadian; // put in degrees

					// Calculate the second outer corner
					double halfSegAngle = m_SegAngle / 2.0;
					// Corner order runs inner start, inner end, outer end side, outer start side,
					// so the polygon goes round without crossing itself.
					segPoints[ 2 ].X = (float)( pntCenter.X - ro * Math.Cos( ( curSegDegree + halfSegAngle + segAngleWithSep ) * degreeToRadian ) );
					segPoints[ 2 ].Y = (float)( pntCenter.Y - ro * Math.Sin( ( curSegDegree + halfSegAngle + segAngleWithSep ) * degreeToRadian ) );

					// Calculate the first outer corner
					segPoints[ 3 ].X = (float)( pntCenter.X - ro * Math.Cos( ( curSegDegree + halfSegAngle - segAngleWithSep ) * degreeToRadian ) );
					segPoints[ 3 ].Y = (float)( pntCenter.Y - ro * Math.Sin( ( curSegDegree + halfSegAngle - segAngleWithSep ) * degreeToRadian ) );

					// Calculate the segment color
					segColor = m_Sec1Color;
					// Sec3 is tested first, so the higher section wins. With 8 segments and
					// thresholds 0.5 and 0.75, segments at 0, 0.125, 0.25 and 0.375 are low, 0.5
					// and 0.625 are mid, and 0.75 and 0.875 are high.
					if( m_Sec3Threshold != -1.0 && curSegPos >= m_Sec3Threshold ) 
						segColor = m_Sec3Color;
					else if( m_Sec2Threshold != -1.0 && curSegPos >= m_Sec2Threshold ) 
						segColor = m_Sec2Color;

					//Calculate the segment brush
					//if the position value is below the segment position we use the base off color
					if( relPosition <= curSegPos ) 
						brSeg = new SolidBrush( m_BaseOffColor );
					//if the position is greater than the current segment position (plus span) we make the brush
					//the specified color
					else if( relPosition > ( curSegPos + curSegLowerPos ) ) 
						brSeg = new SolidBrush( segColor );
					else
					{
						//if the position is close to the specified color we compute the percent and make our new color
						//using the specified color and the off color to make a transition effect
						double colorPercent = ( (double)relPosition - curSegPos ) / curSegLowerPos;
						// Linear blend between the section colour and m_OffColor. With 8 segments
						// and relPosition 0.5625 in the segment starting at 0.5, the percent is
						// 0.5. Yellow over black then gives 127,127,0, because the int cast
						// truncates 127.5.
						int redColor = (int)( segColor.R * colorPercent + m_OffColor.R * ( 1.0 - colorPercent ) );
						int greColor = (int)( segColor.G * colorPercent + m_OffColor.G * ( 1.0 - colorPercent ) );
						int bluColor = (int)( segColor.B * colorPercent + m_OffColor.B * ( 1.0 - colorPercent ) );

						brSeg = new SolidBrush( Color.FromArgb( redColor, greColor, bluColor ) );
					}
					
					// The border is drawn over the fill only when the border colour is not
					// Transparent.
					gr.FillPolygon( brSeg, segPoints );

					if( m_SegBorderColor != Color.Transparent )
						gr.DrawPolygon( penFrame, segPoints );

					// Set the variables up for the next Segment
					curSegDegree += m_SegAngle + m_SepAngle;
	                // Moves to the next segment: the angle advances by one segment plus one gap,
	                // and the position by 1/n.
	                curSegPos += curSegLowerPos;
				}
			}
		}
		#endregion
    }
}
