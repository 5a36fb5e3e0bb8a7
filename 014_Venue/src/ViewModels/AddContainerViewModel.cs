/*
 * A dialog that offers the speaker container types allowed for a set of speakers and reports the
 * one chosen. SetSpeakers sets each option's visibility from the product's series, whether it is a
 * sub, its container constraint and the per-container MaxSpeakers limits. An Add method then
 * records SelectedContainer and closes the dialog with a true result for the caller to read.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using System;
using System.Windows;

namespace Venue.ViewModels
{
	public class AddContainerViewModel : Screen, IAddContainerViewModel
	{
		public AddContainerViewModel()
		{
			DisplayName = "Add Speakers to Venue";
		}

		/// <summary>
		/// The visibility properties raise no change notification, so the view shows only values
		/// that are set before it reads them.
		/// </summary>
		public void SetSpeakers(int speakerCount, IProductInfo info)
		{
			var speaker = new SpeakerModel(info.ProductName);

			// In this series, subs may use groundstack (within its speaker limit) or side-by-side,
			// and other models may use only distributed fill or monitors. Array and on-end
			// groundstack are never offered.
			if (speaker.IsVTX_FSeries)
			{
				ArrayVisibility = Visibility.Collapsed;
				GroundstackOnEndVisibility = Visibility.Collapsed;

				if (speaker.IsSub)
				{
					DistributedFillVisibility = Visibility.Collapsed;
					MonitorsVisibility = Visibility.Collapsed;
					GroundstackVisibility = speakerCount <= speaker.MaxSpeakers(SpeakerContainers.Groundstack) ?
						Visibility.Visible : Visibility.Collapsed;
					GroundstackSideBySideVisibility = Visibility.Visible;
				}
				else
				{
					GroundstackVisibility = Visibility.Collapsed;
					GroundstackSideBySideVisibility = Visibility.Collapsed;
					DistributedFillVisibility = Visibility.Visible;
					MonitorsVisibility = Visibility.Visible;
				}
			}
			else if (speaker.IsCSXSeries)
			{
				ArrayVisibility = Visibility.Collapsed;
				GroundstackOnEndVisibility = Visibility.Collapsed;
				GroundstackVisibility = Visibility.Collapsed;
				MonitorsVisibility = Visibility.Collapsed;
				GroundstackSideBySideVisibility = Visibility.Visible;
				DistributedFillVisibility = Visibility.Visible;
			}
			else
			{
				// For other products the container constraint can rule out choices. For example, a
				// DistributedFill constraint hides array, groundstack and on-end groundstack,
				// which leaves distributed fill for non-subs.
				bool restingGroundstack = info.DeviceInfo.PMSpeakerContainerConstraint == SpeakerContainers.Groundstack;
				bool standMount = info.DeviceInfo.PMSpeakerContainerConstraint == SpeakerContainers.DistributedFill;
				bool sub = speaker.IsSub;

				// Example: with 8 speakers and a MaxSpeakers(Array) of 6, the array option is
				// hidden whatever the constraint.
				ArrayVisibility = (speakerCount <= speaker.MaxSpeakers(SpeakerContainers.Array)) && !restingGroundstack && !standMount
					? Visibility.Visible : Visibility.Collapsed;
				GroundstackVisibility = (speakerCount <= speaker.MaxSpeakers(SpeakerContainers.Groundstack)) && !standMount
					? Visibility.Visible : Visibility.Collapsed;
				// On-end groundstack is offered only for subs.
				GroundstackOnEndVisibility = (speakerCount <= speaker.MaxSpeakers(SpeakerContainers.GroundstackOnEnd)) && !standMount &&
					speaker.IsSub ? Visibility.Visible : Visibility.Collapsed;
				GroundstackSideBySideVisibility = Visibility.Collapsed;
				DistributedFillVisibility = speakerCount <= speaker.MaxSpeakers(SpeakerContainers.DistributedFill) && !sub
					? Visibility.Visible : Visibility.Collapsed;
				MonitorsVisibility = Visibility.Collapsed;
			}
		}

		#region IAddContainerViewModel Methods

		public SpeakerContainers SelectedContainer { get; set; }

		public Visibility ArrayVisibility { get; set; }
		public Visibility GroundstackVisibility { get; set; }
		public Visibility GroundstackOnEndVisibility { get; set; }
		public Visibility GroundstackSideBySideVisibility { get; set; }
		public Visibility DistributedFillVisibility { get; set; }
		public Visibility MonitorsVisibility { get; set; }

		public void AddArray()
		{
			SelectedContainer = SpeakerContainers.Array;
			// TryClose(true) closes the screen with a true dialog result, and SelectedContainer
			// keeps the choice for the caller.
			this.TryClose(true);
		}

		public void AddGroundstack()
		{
			SelectedContainer = SpeakerContainers.Groundstack;
			this.TryClose(true);
		}

		public void AddGroundtackOnEnd()
		{
			SelectedContainer = SpeakerContainers.GroundstackOnEnd;
			this.TryClose(true);
		}

		public void AddGroundtackSideBySide()
		{
			SelectedContainer = SpeakerContainers.GroundstackSideBySide;
			this.TryClose(true);
		}

		public void AddDistributedFill()
		{
			SelectedContainer = SpeakerContainers.DistributedFill;
			this.TryClose(true);
		}

		public void AddMonitors()
		{
			SelectedContainer = SpeakerContainers.Monitor;
			this.TryClose(true);
		}

		#endregion IAddContainerViewModel Methods
	}
}
