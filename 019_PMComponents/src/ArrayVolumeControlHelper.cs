/*
 * Builds the array volume spinner shown in a circuit container view, or a fallback when none
 * applies. The spinner's view model is bound to end-to-end level monitor state variables. These
 * are gathered per associated bandpass from its channel and any linked channels. For sub stacks
 * and distributed fills they come from every associated array; otherwise they come from the
 * parent's own list. Non-top-level containers get a collapsed border, or input attenuation
 * controls when the level-and-shading entry point is used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Components;
using Components.ViewModels;
using Foundation;
using PMComponents;
using PMComponents.ViewModels;
using Utilities.ViewModels;
using TELTANEX.VALRIBEX.Components;
using System.Windows.Media;
using Components.Views;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Control = System.Windows.Controls.Control;

namespace PMComponents
{
	public class ArrayVolumeControlHelper
	{
		/// <summary>
		/// Every path returns a Border, so callers can place the result without null checks.
		/// </summary>
		public static Border CreateArrayVolumeControl( CircuitContainerControl parent, double availableHeight, double availableWidth )
		{
			// Array Volume controls are created only for top-level circuits.
			if (!parent.Parameters.IsTopLevelSpinner)
			{
				return CreateEmptyArrayVolumeControl();
			}
			Border arrayVolumeControl = new Border
			{
				BorderThickness = new Thickness( 4.0 ),
				BorderBrush = new SolidColorBrush( Color.FromArgb( 0xff, 0x33, 0x33, 0x33 ) ),
				Background = new SolidColorBrush( Color.FromArgb( 0x80, 0x40, 0x40, 0x40 ) )
			};
			Viewbox arrayVolumeViewBox = CreateViewBox( true, availableHeight, availableWidth );

			QSpinnerViewModel spinnerViewModel = new QSpinnerViewModel( new QSubrangedModel() );
			// Attaching also registers the view model in the parent's AttachedViewModels. This
			// happens only when at least one state variable was found.
			bool svSuccess = AttachArrayVolumeStateVariables( parent, spinnerViewModel );
			if (svSuccess)
			{
				SetupViewModel( "dB", spinnerViewModel );
				QSpinner arrayVolumeSpinner = new QSpinner
				{
					DataContext = spinnerViewModel
				};
				arrayVolumeViewBox.Child = arrayVolumeSpinner;
				arrayVolumeControl.Child = arrayVolumeViewBox;
			}
			else
			{
				// When no state variables were found, the parent fills the border and viewbox with
				// "No Association" text instead of a spinner.
				parent.DisplayNoAssociation( arrayVolumeControl, arrayVolumeViewBox, "No Association" );
			}
			return arrayVolumeControl;
		}

		/// <summary>
		/// The attachedViewModels list is passed on only to the input attenuation path. The
		/// top-level path registers its view model on the parent instead.
		/// </summary>
		public static Border CreateArrayLevelAndShadingControl(CircuitContainerControl parent, ref List<QViewModel> attachedViewModels, double availableHeight, double availableWidth)
		{
			if (parent.Parameters.IsTopLevelSpinner)
			{
				return CreateArrayVolumeControl( parent, availableHeight, availableWidth );
			}

			Border border = DelayControlsHelpers.CreateInputAttenuationControls( parent, ref attachedViewModels, availableHeight, availableWidth ) as Border;
			// The `as` cast yields null if the attenuation helper returns anything other than a
			// Border. The assert catches that case.
			TelnetLog.Assert( border != null );
			return border;
		}

		/// <summary>
		/// Adds the bandpass's own channel first, then each linked channel in order, all on the
		/// same device. An unassociated bandpass, or one without channel data, adds nothing.
		/// Duplicates are not removed.
		/// </summary>
		public static void PopulateSVList(List<IStateVariableItem> stateVariableList, IBandpass bandpass)
		{
			if (!bandpass.IsAssociated)
				return;
			IChannelData bandpassChannelData = bandpass.AssociatedBandpass as IChannelData;
			if (bandpassChannelData == null)
				return;

			AddStateVariable( stateVariableList, bandpassChannelData.DeviceKey, bandpassChannelData.ChannelNumber );

			if (!bandpassChannelData.HasLinkedChannels)
				return;
			foreach (int linkedChannelNum in bandpassChannelData.LinkedChannels)
			{
				AddStateVariable( stateVariableList, bandpassChannelData.DeviceKey, linkedChannelNum );
			}
		}
	
		private static bool AttachArrayVolumeStateVariables( CircuitContainerControl parent, QMultiParameterViewModel viewModel )
		{
			List<IStateVariableItem> stateVariableItems = null;
			// The two sources do not fall back on each other. A top-level sub stack or distributed
			// fill uses only the template list, so an empty result returns false even if
			// ArrayVolumeControlSVs has entries.
			if (parent.Parameters.IsTopLevelSpinner && parent.Parameters.IsSubStackOrDistFill)
			{
				stateVariableItems = GetTemplateLevelSVs(parent);
			}
			else if (parent.ArrayVolumeControlSVs != null && parent.ArrayVolumeControlSVs.Count > 0)
			{
				stateVariableItems = parent.ArrayVolumeControlSVs;
			}

			if (stateVariableItems != null && stateVariableItems.Count > 0)
			{
				viewModel.StateVariableItems = stateVariableItems;
				parent.AttachedViewModels.Add( viewModel );
				return true;
			}
			return false;
		}

		/// <summary>
		/// Each early exit returns an empty list rather than null, which the caller treats the same
		/// as finding nothing.
		/// </summary>
		private static List<IStateVariableItem> GetTemplateLevelSVs(CircuitContainerControl parent)
		{
			List<IStateVariableItem> stateVariableList = new List<IStateVariableItem>();

			if (parent == null)
				return stateVariableList;
			var parentSACP = parent.ContainerVM as SpeakerCollectionBaseViewModel;
			if (parentSACP == null)
				return stateVariableList;
			var associatedArrays = GroupingToolboxViewModel.AssociatedArraysForDelays( parentSACP.Model.Key );
			if (associatedArrays == null || associatedArrays.Count == 0)
				return stateVariableList;

			foreach (var vm in associatedArrays)
			{
				// The variable is reused for each associated array. Entries that are not speaker
				// collection view models are skipped.
				parentSACP = vm as SpeakerCollectionBaseViewModel;
				if (parentSACP != null)
				{
					var bandpasses = parentSACP.GetBandpasses();
					foreach (var bp in bandpasses)
					{
						PopulateSVList( stateVariableList, bp );
					}
				}
			}
			return stateVariableList;
		}

		public static void SetupViewModel(string valueUnit, QSpinnerViewModel spinnerViewModel)
		{
			spinnerViewModel.InterfaceType = BumpInterface.SpinnerRight;
			spinnerViewModel.ValueUnit = valueUnit;
			spinnerViewModel.Orientation = Orientation.Vertical;
			spinnerViewModel.Size = new Size( 200, 200 );
			spinnerViewModel.Background = new SolidColorBrush( Color.FromArgb( 0xff, 0x5a, 0x5a, 0x5a ) );
			spinnerViewModel.Foreground = new SolidColorBrush( Color.FromArgb( 0xff, 0xdd, 0xdd, 0xdd ) );
			spinnerViewModel.FontFamily = new FontFamily( "Segoe UI" );
			spinnerViewModel.FontSize = 42;
			spinnerViewModel.FontWeight = FontWeights.Bold;
			spinnerViewModel.UsageTextVisibility = Visibility.Collapsed;
			spinnerViewModel.DisplayUnits = true;
			// With a 0.5 step and format "0.0", one bump from -3.0 shows "-2.5".
			spinnerViewModel.Increment = 0.5;
			spinnerViewModel.Precision = 1;
			spinnerViewModel.Format = "0.0";
		}

		private static Border CreateEmptyArrayVolumeControl()
		{
			Border arrayVolumeControl = new Border
			{
				Visibility = Visibility.Collapsed
			};
			return arrayVolumeControl;
		}

		/// <summary>
		/// Only the full-size case is used in this class. The other case shrinks both sides to 90%,
		/// so 200 becomes 180.
		/// </summary>
		private static Viewbox CreateViewBox( bool isFullSize, double availableHeight, double availableWidth )
		{
			Viewbox arrayVolumeViewBox = new Viewbox();

			if (isFullSize)
			{
				arrayVolumeViewBox.Height = availableHeight;
				arrayVolumeViewBox.Width = availableWidth;
			}
			else
			{
				arrayVolumeViewBox.Height = availableHeight * 0.9;
				arrayVolumeViewBox.Width = availableWidth * 0.9;
			}
			arrayVolumeViewBox.Stretch = Stretch.Uniform;
			return arrayVolumeViewBox;
		}

		private static void AddStateVariable(List<IStateVariableItem> stateVariableList,
			IVenueElementKey deviceKey, int channel )
		{
			StateVariable stateVariable =
				PMAmplifierSVTableBasic.GetMonitorParameter( deviceKey, channel,
					PMMonitorParameterType.EndToEndLevel );
			// A channel with no end-to-end level monitor parameter is skipped silently, so the
			// list may be shorter than the number of channels.
			if (stateVariable != null)
			{
				stateVariableList.Add( new StateVariableItem( stateVariable ) );
			}
		}
	}
}
