/*
 * Base view model for a grouping tree node whose model supplies a name and a bandpass list. It
 * offers a mute toggle command over all of the node's bandpasses and computes whether the mute
 * button shows from the model type and the application state machine.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace PMComponents.ViewModels
{
    public class GroupingItemViewModel : TreeViewItemViewModel
    {
        private bool _buttonChecked;
        private Style _buttonStyle;
        public IGroupingItemModel Model;

        /// <summary>
        /// Passes false for lazy loading, so no dummy child is added and subclasses must call
        /// LoadChildren themselves.
        /// </summary>
        public GroupingItemViewModel(TreeViewItemViewModel parent) : base(parent, false)
        {
            ToggleCommand = new RelayCommand(ToggleMute);
        }

        public ICommand ToggleCommand { get; internal set; }

        public void ToggleMute(object obj)
        {
            var bandpasses = Model.Bandpasses;

            // Mixed or fully unmuted groups get muted; only a fully muted group gets unmuted.
            // Example: with 2 of 3 bandpasses muted, all 3 end up muted. An empty list counts as
            // all muted, and nothing changes.
            if (bandpasses.All(bp => bp.IsMuted))
                bandpasses.ForEach(bp => bp.UnMute());
            else
                bandpasses.ForEach(bp => bp.Mute());

            MuteMediator.Instance.MutingChange();
        }

        /// <summary>
        /// Walks only descendants that are GroupingItemViewModels, raising ButtonVisibility on each
        /// so bindings re-read it.
        /// </summary>
        public void UpdateVisibility()
        {
            OnPropertyChanged("ButtonVisibility");
            foreach (var c in Children.OfType<GroupingItemViewModel>())
                c.UpdateVisibility();
        }

        public bool ButtonChecked
        {
            get { return _buttonChecked; }
            set
            {
                _buttonChecked = value;
                OnPropertyChanged("ButtonChecked");
            }
        }

        public Style ButtonStyle
        {
            get { return _buttonStyle; }
            set
            {
                _buttonStyle = value;
                OnPropertyChanged("ButtonStyle");
            }
        }

        public Visibility ButtonVisibility
        {
            get
            {
                // Template checks apply only when the model is a SpeakerTemplate; circuit groups
                // skip straight to the mode check.
                var templateModel = Model as SpeakerTemplate;
                if (templateModel != null)
                {
                    if (templateModel.GuidId == GroupingToolboxViewModel.UserGroupingGuid)
                        return Visibility.Collapsed;

                    if (!templateModel.HasCircuits())
                        return Visibility.Collapsed;
                }

                // Hide the mute buttons while tuning or going online.
                var stateMach = ServiceLocator.Instance.GetService<IStateMachine>();
                var isInAudioTuningMode = !stateMach.IsInMode(PMOnlineControl.AutomaticDelayFinder);
                // The button is collapsed while the state machine reports the AutomaticDelayFinder
                // mode.
                if (!isInAudioTuningMode)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public string Name
        {
            get { return Model.Name; }
            set
            {
                Model.Name = value;
                OnPropertyChanged("Name");
            }
        }
    }
}
