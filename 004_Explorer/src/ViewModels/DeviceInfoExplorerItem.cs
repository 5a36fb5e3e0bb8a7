/*
 * A tree leaf that shows a label, optionally followed by a model string, in darker text, with no
 * icon and no selection. The label also serves as its id. Whether it shows depends on the
 * DeviceInfo filter flag and, when device verbosity is turned off in preferences, on the
 * application mode.
 */
using Foundation;
using Foundation.Interfaces;
using Utilities;
using Caliburn.Micro;

namespace Explorer.ViewModels
{
	public class DeviceInfoExplorerItem :  
		ExplorerItemViewModel<string, string>
	{
        private string _label;
        
        public DeviceInfoExplorerItem(string label, string model, ITreeViewItem parent)
			:
			base(model, parent)
		{
            _label = label;
            // The id is set after _label because CreateUniqueId returns the label.
            _id = CreateUniqueId();
        }

        /// <summary>
        /// If preferences exist and verbosity is off, the item is hidden whatever the filter says
        /// while in Offline.Normal or MainWorkflow.Normal with none of the venue, space or AV menus
        /// shown. Null preferences skip this check.
        /// </summary>
        public override bool IsFiltered(ExplorerFilter filter)
		{
			IStateMachine sm = IoC.Get<IStateMachine>();
			if (TeltaNexApplication.Preferences != null && 
				TeltaNexApplication.Preferences.AllowDeviceExplorerVerbosity == false)
			{
				if (sm.IsInMode(Offline.Normal) || sm.IsInMode(MainWorkflow.Normal))
				{
					if (sm.IsInMode(AuxiliaryDisplay.VenueMenu) == false &&
						sm.IsInMode(AuxiliaryDisplay.SpaceMenu) == false &&
						sm.IsInMode(AuxiliaryDisplay.AVMenu) == false)
					{
						return false;
					}
				}
			}

			return filter.HasFlag(ExplorerFilter.DeviceInfo);
        }

        public override bool IsSelectable
        {
            get { return false; }
        }

        protected override string CreateUniqueId()
        {
            return _label;
        }

        public override string DisplayName
		{
			get
            {
                // With label "Serial" and model "1234" the text is "Serial : 1234". With an empty
                // model it is just "Serial".
                if (string.IsNullOrEmpty(_model))
                    return _label;
                else
                    return _label + " : " + _model;
            }
			// Assignments are ignored, because the text is always derived from the label and the
			// model.
			set { }
		}
		
		public override bool HasIcon
		{
			get { return false; }
		}

        public override bool HasDarkerText
        {
            get
            {
                return true;
            }
        }
	}
}
