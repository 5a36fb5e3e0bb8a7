using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace GalveVio
{
	/// <summary>
	/// Holds at most one generated control, rebuilt each time SV changes.
	/// </summary>
	public class SVControl : StackPanel
	{
		/// <summary>
		///  Control view modes.
		/// </summary>
		public enum ControlType
		{
			BINARY_SENSOR = 0,
			SENSOR = 1,
			BINARY = 2,
			ENUM = 3,
			FADER = 4,
			RANGE = 5,
			LABEL = 6,
			TEXT = 7,
		}

		/// <summary>
		/// Used to load appropriate control for the given state variable
		/// </summary>
		public static readonly DependencyProperty SVProperty =
			DependencyProperty.Register("SV", typeof(StateVariable), typeof(SVControl),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
					new PropertyChangedCallback(SVChanged)));

		public StateVariable SV
		{
			get { return (StateVariable)GetValue(SVProperty); }
			set { SetValue(SVProperty, value);}
		}


		/// <summary>
		/// Works on any DependencyObject, but a control is only built when the target is an
		/// SVControl.
		/// </summary>
		public static void SetSV(DependencyObject target, StateVariable value)
		{
			target.SetValue(SVProperty, value);
		}

		public static StateVariable GetSV(DependencyObject target)
		{
			return (StateVariable)target.GetValue(SVProperty);
		}

		/// <summary>
		/// Called when the state variable changes.
		/// </summary>
		/// <param name="target"></param>
		/// <param name="e"></param>
		private static void SVChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
		{
			SVControl svc = target as SVControl;

			if (svc != null)
			{
				// Remove the old control
				svc.Children.Clear();

				// Children are cleared before this check, so setting SV to null, or to a
				// StateVariable that is not a CrownSV, leaves the panel empty.
				if (e.NewValue != null)
				{
					CrownSV sv = e.NewValue as CrownSV;
					if (sv != null)
					{
						ControlType svt = GetControlType(sv);
						Components.ViewModels.QMultiParameterViewModel svm = null;
						UserControl view = null;

						switch (svt)
						{
							// Value 0 shows black and value 1 shows red.
							case ControlType.BINARY_SENSOR:
								var items = new List<Components.ViewModels.DiscreteItem>()
									{
										new Components.RangedItem(System.Drawing.Color.Black, 0, 0),
										new Components.RangedItem(System.Drawing.Color.Red, 1, 1)
									};

								var indicatorViewModel = new Components.QIndicatorViewModel(new Components.QMultiParameterModel())
								{
									Size = new System.Windows.Size(16, 16)
								};
								svm = indicatorViewModel;
								indicatorViewModel.UpdateItems(items);
								view = new Components.Views.QLed();
								break;
							case ControlType.SENSOR:
								var meterViewModel = new Components.QMeterViewModel(new Components.QMeterModel())
								{
									Size = new System.Windows.Size(100, 20),
									TickPlacement = Foundation.TickPlacementEnhanced.BottomRight,
									Orientation = System.Windows.Controls.Orientation.Horizontal,
									Rotation = 90
								};
								svm = meterViewModel;
								view = new Components.Views.QMeterView();
								break;
							case ControlType.ENUM:
								var listViewModel = new Components.ViewModels.QListViewModel(new Components.QMultiParameterModel())
								{
									Size = new System.Windows.Size(200, 24)
								};
								svm = listViewModel;
								view = new Components.Views.QComboBox();
								break;
							case ControlType.FADER:
								var faderViewModel = new Components.QFaderViewModel(new Components.QSubrangedModel())
								{
									Size = new System.Windows.Size(200, 24),
									Orientation = System.Windows.Controls.Orientation.Horizontal,
									Rotation = 90
								};
								svm = faderViewModel;
								view = new Components.Views.QFaderView();
								break;
							case ControlType.RANGE:

								break;
							case ControlType.LABEL:

								break;
							case ControlType.TEXT:

								break;
						}
						// A child is only added when the case created both a view model and a
						// view.
						if (svm != null && view != null)
						{
							// The control gets this one variable as its only item.
							svm.StateVariableItems = new List<Foundation.Interfaces.IStateVariableItem> { new StateVariableItem(sv) };
							view.DataContext = svm;
							svc.Children.Add(view);
						}
					}
				}
			}
		}

		/// <summary>
		/// Tries to determine the type of user interface that should be used to represent the state variable
		/// </summary>
		/// <param name="sv"></param>
		/// <returns></returns>
		public static ControlType GetControlType(CrownSV sv)
		{
			ControlType r;

			// Any Flags value that includes the no-read-access bit selects the sensor types.
			if ((sv.Flags & Foundation.SVFLAGS.svNoReadAccess) == Foundation.SVFLAGS.svNoReadAccess)
			{
				// Can't read state variable.  Show a Sensor or Binary LED

				r = SVHasRangeValue(sv) ? ControlType.SENSOR : ControlType.BINARY_SENSOR;
			}
			else
			{
				// Can read state variable.  Try to determine which type of command interface 

				if (SVHasRangeValue(sv))
				{
					// Bool is tested first, so a Bool variable never becomes ENUM or FADER.
					if (sv.DataType == Foundation.eSvValueTypes.Bool)
						r = sv.Flags == Foundation.SVFLAGS.svNotifyOnly ? ControlType.LABEL : ControlType.TEXT;
					else if (sv.ControlLaw == Foundation.eSvControlLaw.eEnum)
						r = ControlType.ENUM;
					else if (sv.CrowndBType)
						r = ControlType.FADER;
					else
						r = ControlType.RANGE;
				}
				else
				{
					// Doesn't have range.  Must be a binary command

					r = ControlType.BINARY;
				}
			}

			return r;
		}

		/// <summary>
		/// Checks a StateVariable and determines whether the range properties are initiallized.
		/// </summary>
		/// <param name="sv"></param>
		/// <returns></returns>
		private static bool SVHasRangeValue(StateVariable sv)
		{
			// Arrays need at least three entries; two or fewer don't count as a range.
			bool hasUnitValueArray = sv.UnitValues != null && sv.UnitValues.Length > 2;
			bool hasUnitStringArray = sv.UnitStrings != null && sv.UnitStrings.Length > 2;
			bool hasInterpolation = sv.ControlLaw == Foundation.eSvControlLaw.eLinear || sv.ControlLaw == Foundation.eSvControlLaw.eLog;

			if(hasInterpolation && sv.DataType != Foundation.eSvValueTypes.Bool)
			{
				// If the state variable range doesn't include floating point values,
				// it is better to use a scrolling text control
				double inc = System.Convert.ToDouble(sv.Max) - System.Convert.ToDouble(sv.Min);
				// Example: Min 0, Max 10 gives span 10 and remainder 0; Min 0, Max 9.5 gives
				// remainder 0.5.
				double remainder = inc - System.Math.Floor(inc);

				if (remainder == 0)
				{
					// An integer type with a whole span returns false before the unit arrays are
					// checked, so GetControlType picks BINARY or BINARY_SENSOR.
					if (sv.DataType == Foundation.eSvValueTypes.Byte ||
						sv.DataType == Foundation.eSvValueTypes.Int ||
						sv.DataType == Foundation.eSvValueTypes.UInt ||
						sv.DataType == Foundation.eSvValueTypes.UShort)
					{
						return false;
					}
				}
			}

			return hasUnitValueArray || hasUnitStringArray || hasInterpolation;
		}
	}
}
