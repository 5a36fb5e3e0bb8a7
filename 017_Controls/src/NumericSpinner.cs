/*
 * A WPF RangeBase spinner that shows its Value as text in a templated TextBox named PART_Content
 * and lets the user step or type a new value. OnValueChanged turns Value into Display, using
 * ExtendedFormatter when one is set and StringFormat otherwise. Typed text goes back through
 * DetermineInternalValue, which parses it with ConvertBack, or with StripFormat and
 * double.TryParse. It then hands the number to CoerceValue, which clamps it to Minimum..Maximum
 * and rounds it to MaxPrecision. IncreaseCommand and DecreaseCommand step by LargeChange through
 * the same clamp. OnApplyTemplate must run before any text handling, and Dispose detaches what it
 * hooked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using Utilities;

namespace Controls
{
    public class NumericSpinner : RangeBase, IDisposable
    {
        #region Declaration variables

        /// <summary>
        /// Set in OnApplyTemplate. DetermineInternalValue and EndEditMode read it directly, so they
        /// are only to be called after a template with a PART_Content TextBox has been applied.
        /// </summary>
        private TextBox textBox;

        public static readonly DependencyProperty DisplayProperty =
            DependencyProperty.Register( "Display",
            typeof( string ),
            typeof( NumericSpinner ) );

        /// <summary>
        /// The composite format passed to string.Format with Value. When it is anything other than
        /// exactly "{0}", parsing first strips its literal text, so "{0} dB" displays 12 as "12 dB"
        /// and reads "12 dB" back as 12.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty =
            DependencyProperty.Register( "StringFormat",
            typeof( string ),
            typeof( NumericSpinner ),
            new UIPropertyMetadata( "{0}" ) );

        /// <summary>
        /// When set, it takes precedence in both directions: Convert builds Display and ConvertBack
        /// parses typed text, both with TeltaNexCulture.UserCulture.
        /// </summary>
        public static readonly DependencyProperty ExtendedFormatterProperty =
            DependencyProperty.Register( "ExtendedFormatter",
            typeof( IValueConverter ),
            typeof( NumericSpinner ) );

        public static readonly DependencyProperty IncreaseCommandProperty =
            DependencyProperty.Register( "IncreaseCommand",
            typeof( ICommand ),
            typeof( NumericSpinner ) );

        public static readonly DependencyProperty DecreaseCommandProperty =
            DependencyProperty.Register( "DecreaseCommand",
            typeof( ICommand ),
            typeof( NumericSpinner ) );

        public static readonly DependencyProperty OrientationProperty =
             DependencyProperty.Register( "Orientation",
             typeof( Orientation ),
             typeof( NumericSpinner ) );

        #endregion

        #region Public Properties

        public string Display
        {
            get { return ( string ) GetValue( DisplayProperty ); }
            set { SetValue( DisplayProperty, value ); }
        }

        public int MaxPrecision
        {
            get { return ( int ) GetValue( MaxPrecisionProperty ); }
            set { SetValue( MaxPrecisionProperty, value ); }
        }

        public Orientation Orientation
        {
            get { return ( Orientation ) GetValue( OrientationProperty ); }
            set { SetValue( OrientationProperty, value ); }
        }

        public string StringFormat
        {
            get { return ( string ) GetValue( StringFormatProperty ); }
            set { SetValue( StringFormatProperty, value ); }
        }

        public ICommand IncreaseCommand
        {
            get { return ( ICommand ) GetValue( IncreaseCommandProperty ); }
            set { SetValue( IncreaseCommandProperty, value ); }
        }

        public ICommand DecreaseCommand
        {
            get { return ( ICommand ) GetValue( DecreaseCommandProperty ); }
            set { SetValue( DecreaseCommandProperty, value ); }
        }

        public IValueConverter ExtendedFormatter
        {
            get { return ( IValueConverter ) GetValue( ExtendedFormatterProperty ); }
            set { SetValue( ExtendedFormatterProperty, value ); }
        }

        /// <summary>
        /// Gets or sets whether the text field requires focus lost or enter key to validate the channel value.
        /// </summary>
        public bool ExplicitUpdateMode { get; set; }

        /// <summary>
        /// Gets or sets the value unit to be display.
        /// </summary>
        public string ValueUnit { get; set; }

        public int Interval
        {
            get { return ( int ) GetValue( IntervalProperty ); }
            set { SetValue( IntervalProperty, value ); }
        }

        public bool IsInteger { get; set; }

        /// <summary>
        /// One thousandth of the smaller step, used so rounding leftovers don't keep a command
        /// enabled. With LargeChange 1 and SmallChange 0.1 it is 0.0001, so a Value of 9.99995 with
        /// Maximum 10 counts as already at the maximum.
        /// </summary>
        private double ErrorTolerance
        {
            get { return Math.Min( LargeChange / 1000, SmallChange / 1000 ); }
        }

        #endregion

        #region DependencyProperty Registers

        /// <summary>
        /// Number of decimal places that Math.Round keeps in CoerceValue.
        /// </summary>
        public static readonly DependencyProperty MaxPrecisionProperty =
         DependencyProperty.Register( "MaxPrecision",
         typeof( int ),
         typeof( NumericSpinner ),
         new PropertyMetadata( 2 ) );

        public static readonly DependencyProperty IntervalProperty =
             DependencyProperty.Register( "Interval",
             typeof( int ),
             typeof( NumericSpinner ),
             new PropertyMetadata( SystemParameters.KeyboardSpeed ) );
        
        #endregion

        #region Class Constructor

        /// <summary>
        /// Points the default style key at this type so WPF looks up the NumericSpinner style,
        /// which must supply the PART_Content template part.
        /// </summary>
        static NumericSpinner()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof( NumericSpinner ),
              new FrameworkPropertyMetadata( typeof( NumericSpinner ) ) );
        }

        /// <summary>
        /// The commands step by LargeChange, not SmallChange, and then clamp and round. For
        /// example, Value 9.5 with LargeChange 1 and Maximum 10 ends at 10, after which the
        /// CanExecute test 10 + tolerance &lt; 10 fails and Increase is disabled.
        /// </summary>
        public NumericSpinner()
        {
            IncreaseCommand = new RelayCommand( o =>
                                                    {
                                                        CoerceValue( Value = Value + LargeChange );
                                                    },
                o => Value + ErrorTolerance < Maximum );
            DecreaseCommand = new RelayCommand( o =>
                                                    {
                                                        CoerceValue( Value = Value - LargeChange );
                                                    },
                o => Value - ErrorTolerance > Minimum );
            // By default typed text is committed only on Enter or loss of focus.
            ExplicitUpdateMode = true;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Display is rebuilt on every change, so it always matches the current Value. For example,
        /// StringFormat "{0} %" with Value 12 gives "12 %".
        /// </summary>
        protected override void OnValueChanged( double oldValue, double newValue )
        {
            base.OnValueChanged( oldValue, newValue );
            if ( null != ExtendedFormatter )
                Display = ( string ) ExtendedFormatter.Convert( Value, typeof( string ), null, TeltaNexCulture.UserCulture );
            else
                Display = string.Format( StringFormat, Value );
        }

        /// <summary>
        /// Undo and Redo are given bindings with no Executed handler and a CanExecute that refuses
        /// them. In performance-manager mode the box can't take focus, so it can't be typed into.
        /// The closing OnValueChanged(Value, Value) fills Display for the initial Value, since no
        /// change may have been raised yet.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = Template.FindName( "PART_Content", this ) as TextBox;
            if ( null != textBox )
            {
                textBox.PreviewKeyUp += TextBox_PreviewKeyUp;
                textBox.LostFocus += TextBox_LostFocus;           
                textBox.PreviewMouseUp += TextBox_PreviewMouseUp;
                textBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, null, BypassCommand));
                textBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, null, BypassCommand));

                if( Foundation.ApplicationState.IsPerformanceManager )
                {
                    textBox.Focusable = false;
                }
                OnValueChanged( Value, Value );
            }
        }

        /// <summary>
        /// Losing focus always commits the text, whatever ExplicitUpdateMode is.
        /// </summary>
        void TextBox_LostFocus( object sender, RoutedEventArgs e )
        {
            BindingExpression be = textBox.GetBindingExpression( TextBox.TextProperty );
            DetermineInternalValue( be );
        }

        /// <summary>
        /// In explicit mode only Enter commits, and Escape throws away the typed text by pulling
        /// the bound value back into the box; other keys do nothing. Otherwise every key release
        /// commits the text as typed so far.
        /// </summary>
        void TextBox_PreviewKeyUp( object sender, KeyEventArgs e )
        {
            BindingExpression be = textBox.GetBindingExpression( TextBox.TextProperty );
            if ( ExplicitUpdateMode )
            {
                if ( e.Key == Key.Return )
                {
                    DetermineInternalValue( be );
                }
                else if ( e.Key == Key.Escape )
                {
                    be.UpdateTarget();
                }
            }
            else
            {
                DetermineInternalValue( be );
            }
        }

        public virtual void TextBox_PreviewMouseUp( object sender, MouseButtonEventArgs e )
        {
        }

        /// <summary>
        /// Commits any non-empty text by reusing the focus-loss path.
        /// </summary>
        private void TextBox_DetermineIfValueIsValid( object sender, TextChangedEventArgs e )
        {
            if (textBox.Text.Equals(""))
                return;
            TextBox_LostFocus(null, null);
        }

        /// <summary>
        /// Empty text is not parsed; the final UpdateTarget restores the shown value. If
        /// ConvertBack returns null, or TryParse fails, Value stays unchanged and the box reverts.
        /// Example with StringFormat "{0} dB" and Maximum 100: "150 dB" strips to "150", parses,
        /// and clamps to 100.
        /// </summary>
        protected void DetermineInternalValue( BindingExpression be )
        {
            if ( !string.IsNullOrEmpty( textBox.Text ) )
            {
                double result;
                string numberString = string.Empty;
                if ( null != ExtendedFormatter )
                {
                    object resultObject = ExtendedFormatter.ConvertBack( textBox.Text, typeof( double ), null, TeltaNexCulture.UserCulture );
                    if ( null != resultObject )
                        CoerceValue( ( double ) resultObject );
                    if ( null != be )
                        be.UpdateTarget();
                    return;
                }

                // NumberStyles.Float accepts sign, decimal point, exponent and surrounding spaces,
                // but not thousands separators.
                if (!string.IsNullOrEmpty(StringFormat) && StringFormat.CompareTo("{0}") != 0)
                    numberString = StripFormat(textBox.Text, StringFormat);
                else
                    numberString = textBox.Text;

                if (double.TryParse(numberString, NumberStyles.Float, TeltaNexCulture.UserCulture, out result))
                    CoerceValue(result);
            }
            if ( null != be )
                be.UpdateTarget();
        }

        /// <summary>
        /// Clamps first, then rounds. With Minimum 0, Maximum 10 and MaxPrecision 2, 3.14159
        /// becomes 3.14 and -5 becomes 0.
        /// </summary>
        private void CoerceValue( double result )
        {
            Value = Math.Round( Math.Max( Minimum, Math.Min( Maximum, result ) ), MaxPrecision );
        }

        /// <summary>
        /// Empty text makes the box show the bound value again; otherwise the text is pushed to the
        /// binding source instead of being parsed here.
        /// </summary>
        public void EndEditMode()
        {
            BindingExpression bindingExpression = textBox.GetBindingExpression( TextBox.TextProperty );
            if ( string.IsNullOrEmpty( textBox.Text ) )
            {
                if ( bindingExpression != null )
                    bindingExpression.UpdateTarget();
            }
            else
            {
                if ( bindingExpression != null )
                    bindingExpression.UpdateSource();
            }
        }

        /// <summary>
        /// Removes the first {...} placeholder, including any format part such as {0:F2}, to get
        /// the literal text. Trim then removes those characters as a set from both ends, so "{0}
        /// dB" gives " dB" and "12 dB" becomes "12". Text that lacks the literal yields an empty
        /// string, which TryParse rejects.
        /// </summary>
        public static string StripFormat( string FormattedString, string FormatString )
        {
            int s = FormatString.IndexOf( '{' );
            int e = FormatString.IndexOf( '}' );
            string strip = string.Empty;
            if( ( -1 != s ) && ( -1 != e ) && ( e > s ) )
                strip = FormatString.Remove( s, e - s + 1 );
            if( !FormattedString.Contains( strip ) )
                return string.Empty;
            return FormattedString.Trim( strip.ToArray() );
        }

        //Keeps the numeric spinner control from allowing copy/paste of values
        //Keeps the numeric spinner control from allowing undo/redo of values
        private void BypassCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marking the query handled stops it routing further, so the text box's own undo
            // handling is never asked.
            e.CanExecute = false;
            e.Handled = true;
        }

        #endregion
        #region IDisposable Members
        /// <summary>
        /// Detaches the event handlers attached to the text box.
        /// </summary>
        public void Dispose()
        {
            // Null when the template had no PART_Content, leaving nothing to detach; the command
            // bindings stay in place.
            if (null != textBox)
            {
                textBox.PreviewKeyUp -= TextBox_PreviewKeyUp;
                textBox.LostFocus -= TextBox_LostFocus;
                textBox.PreviewMouseUp -= TextBox_PreviewMouseUp;
            }
        }

        #endregion
    }
}
