/*
 * Backs a modal dialog that edits the event log's warning filter, a WarningOptions bit set
 * covering event types, categories and priorities. When the view is attached, the current
 * preferences are loaded into UserOptions, whose setter unpacks the bits into one boolean property
 * per checkbox, and then the dialog is shown modally. Accepting packs the booleans back into
 * _userOptions before closing. Cancelling closes without touching _userOptions, so a caller that
 * reads UserOptions afterwards gets back the flags that were loaded.
 */
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Interfaces;
using System.Linq.Expressions;

namespace PMShell.Options
{
	public class CustomizeWarningsDialogViewModel : Screen, Foundation.ICustomizeWarningsDialog
	{
		/// <summary>
		/// Holds the packed flags that are loaded from preferences and rebuilt on accept; the
		/// boolean fields below are its unpacked view for binding.
		/// </summary>
		private Foundation.WarningOptions _userOptions;

		private bool _errorType;
		private bool _warningType;
		private bool _informationType;
		private bool _highPriority;
		private bool _mediumPriority;
		private bool _lowPriority;
		private bool _deviceCategory;
		private bool _protocolCategory;
		private bool _applicationCategory;
		private bool _noPriority;

		protected override void OnViewAttached(object view, object context)
		{
			base.OnViewAttached(view, context);

			// Only a CustomizeWarningsDialogView triggers loading and showing; ShowDialog blocks
			// until Accept or Cancel closes the window.
			CustomizeWarningsDialogView myWindow = view as CustomizeWarningsDialogView;
			if (myWindow != null)
			{
				UserOptions = TeltaNexLog.Preferences.WarningPrefs;
				myWindow.ShowDialog();
			}
		}

		public WarningOptions UserOptions
		{
			get { return _userOptions; }
			// Assigning the flags refreshes every checkbox property, so the dialog always opens
			// showing the stored preferences.
			set
			{
				_userOptions = value;
				UpdateGUI();
			}
		}

		/// <summary>
		/// Returns true only when every bit of mask is also set in value. For example, value 0b0110
		/// with mask 0b0010 gives a = 0b0010 = b, so true, while mask 0b1010 gives a = 0b0010 ≠
		/// 0b1010, so false. With a mask of 0, both sides are 0 and the result is true.
		/// </summary>
		public static bool EvalBits(WarningOptions value, WarningOptions mask)
		{
			uint a = (uint)(value & mask);
			uint b = (uint)mask;

			//if a equals b than the mask bits are set
			return a == b;
		}

		public bool ErrorType
		{
			get { return _errorType; }
			set
			{
				if (_errorType == value) return;
				_errorType = value;
				NotifyOfPropertyChange(() => ErrorType);
			}
		}

		public bool WarningType
		{
			get { return _warningType; }
			set
			{
				if (_warningType == value) return;
				_warningType = value;
				NotifyOfPropertyChange(() => WarningType);
			}
		}

		public bool InformationType
		{
			get { return _informationType; }
			set
			{
				if (_informationType == value) return;
				_informationType = value;
				NotifyOfPropertyChange(() => InformationType);
			}
		}

		public bool HighPriority
		{
			get { return _highPriority; }
			set
			{
				if (_highPriority == value) return;
				_highPriority = value;
				NotifyOfPropertyChange(() => HighPriority);
			}
		}

		public bool MediumPriority
		{
			get { return _mediumPriority; }
			set
			{
				if (_mediumPriority == value) return;
				_mediumPriority = value;
				NotifyOfPropertyChange(() => MediumPriority);
			}
		}

		public bool LowPriority
		{
			get { return _lowPriority; }
			set
			{
				if (_lowPriority == value) return;
				_lowPriority = value;
				NotifyOfPropertyChange(() => LowPriority);
			}
		}

		public bool DeviceCategory
		{
			get { return _deviceCategory; }
			set
			{
				if (_deviceCategory == value) return;
				_deviceCategory = value;
				NotifyOfPropertyChange(() => DeviceCategory);
			}
		}

		public bool ProtocolCategory
		{
			get { return _protocolCategory; }
			set
			{
				if (_protocolCategory == value) return;
				_protocolCategory = value;
				NotifyOfPropertyChange(() => ProtocolCategory);
			}
		}

		public bool ApplicationCategory
		{
			get { return _applicationCategory; }
			set
			{
				if (_applicationCategory == value) return;
				_applicationCategory = value;
				NotifyOfPropertyChange(() => ApplicationCategory);
			}
		}


		public bool NoPriority
		{
			get { return _noPriority; }
			set
			{
				if (_noPriority == value) return;
				_noPriority = value;
				NotifyOfPropertyChange(() => NoPriority);
			}
		}

		public void AcceptCustomizedWarnings()
		{
			// Starts from no flags so that unchecked boxes clear their bits instead of keeping
			// earlier values; it assigns the field directly, which skips UpdateGUI.
			_userOptions = 0;

			// Assigning Event Types
			if (ErrorType)
				_userOptions |= WarningOptions.ErrorLevel;

			if (WarningType)
				_userOptions |= WarningOptions.WarningLevel;

			if (InformationType)
				_userOptions |= WarningOptions.InformationLevel;

			// Assigning Event Categories
			if (ApplicationCategory)
				_userOptions |= WarningOptions.ApplicationCategory;

			if (DeviceCategory)
				_userOptions |= WarningOptions.DeviceCategory;

			if (ProtocolCategory)
				_userOptions |= WarningOptions.ProtocolCategory;

			// Assigning Event Priorities
			if (HighPriority)
				_userOptions |= WarningOptions.HighPriority;
			else if (MediumPriority)
				_userOptions |= WarningOptions.MediumPriority;
			else if (LowPriority)
				_userOptions |= WarningOptions.LowPriority;
			else if (NoPriority)
				_userOptions |= WarningOptions.NoPriority;

			TryClose();
		}

		public void CancelCustomizedWarnings()
		{
			TryClose();
		}

		/// <summary>
		/// Each setter raises a change notification only when its value actually changes; stored
		/// flags may show several priorities checked at once.
		/// </summary>
		private void UpdateGUI()
		{
			WarningOptions flags = _userOptions;

			// Type
			ErrorType = EvalBits(flags, WarningOptions.ErrorLevel);
			WarningType = EvalBits(flags, WarningOptions.WarningLevel);
			InformationType = EvalBits(flags, WarningOptions.InformationLevel);

			// Category
			ApplicationCategory = EvalBits(flags, WarningOptions.ApplicationCategory);
			DeviceCategory = EvalBits(flags, WarningOptions.DeviceCategory);
			ProtocolCategory = EvalBits(flags, WarningOptions.ProtocolCategory);

			// Priority
			HighPriority = EvalBits(flags, WarningOptions.HighPriority);
			MediumPriority = EvalBits(flags, WarningOptions.MediumPriority);
			LowPriority = EvalBits(flags, WarningOptions.LowPriority);
			NoPriority = EvalBits(flags, WarningOptions.NoPriority);
		}
	}
}
