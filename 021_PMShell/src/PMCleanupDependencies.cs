/*
 * Gathers the services and singletons that hold resettable state into one list and resets them
 * together through RevertToDefault. The constructor takes injected services and also reaches
 * static Instance singletons, adding twenty entries in a fixed order. RevertToDefault walks the
 * list in that same order.
 */
namespace PMShell
{
    using System.Collections.Generic;
    using AccessControl;
    using ControlPanels;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Controls.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using TELTANEX.VALRIBEX.Storage.BLULink;

    public class PMCleanupDependencies : IHaveDefaultState, IDependency
    {
        /// <summary>
        /// Filled once in the constructor and not changed afterwards. Entries may be null.
        /// </summary>
        private IList<IHaveDefaultState> _defaultStates;

        public PMCleanupDependencies(IRuleEngine ruleEngine, ISupportSchedulerIO schedulerIo,
            ICustomPanelGallery customPanelGallery, IMasterPanelGalleryViewModel masterPanelGallery,
            IPropertiesGrid propertiesGrid, IStateMachine stateMachine,
            IRouteAudioDeviceHelper routeAudioDeviceHelper, IModeToScreenAssociationCollection modeToScreens, INavigationElement navigationElement, 
            IEnumToModeTranslator enumToModeTranslator, ISpeakerTuningMediator speakerTuningMediator, IMuteMediator muteMediator)

        {
            _defaultStates = new List<IHaveDefaultState>();

            // The two as-casts store null when the object does not implement IHaveDefaultState,
            // while the explicit casts below throw InvalidCastException during construction
            // instead. A null dependency passes through either kind of cast as null.
            _defaultStates.Add(ruleEngine as IHaveDefaultState);
            _defaultStates.Add(schedulerIo as IHaveDefaultState);
            _defaultStates.Add((IHaveDefaultState)ControlLinkManager.Instance);
            _defaultStates.Add((IHaveDefaultState)NodeCollectionManager.Instance);
            _defaultStates.Add((IHaveDefaultState)RackTemplateManager.Instance);
            _defaultStates.Add((IHaveDefaultState)AccessControlManager.Instance);
            _defaultStates.Add((IHaveDefaultState)customPanelGallery);
            _defaultStates.Add(CustomPanelModel.Instance);
            _defaultStates.Add((IHaveDefaultState)masterPanelGallery);
            _defaultStates.Add(MasterControlPanelManager.Instance);
            _defaultStates.Add((IHaveDefaultState)propertiesGrid);
            _defaultStates.Add((IHaveDefaultState)speakerTuningMediator);
            _defaultStates.Add((IHaveDefaultState)muteMediator);
            _defaultStates.Add((IHaveDefaultState)enumToModeTranslator);
            _defaultStates.Add((IHaveDefaultState)stateMachine);
            _defaultStates.Add((IHaveDefaultState)BLULinkBusManager.Instance);
            _defaultStates.Add((IHaveDefaultState)routeAudioDeviceHelper);
            _defaultStates.Add((IHaveDefaultState)modeToScreens);
            _defaultStates.Add((IHaveDefaultState)navigationElement);
            _defaultStates.Add((IHaveDefaultState)Caretaker.Instance);
        }

        #region IHaveDefaultState

        public void RevertToDefault()
        {
            foreach(var defaultState in _defaultStates)
            {
                // Null entries, whether from a failed as-cast or from a null dependency, are
                // skipped instead of throwing.
                if(defaultState != null)
                {
                    defaultState.RevertToDefault();
                }
            }
        }

        #endregion // IHaveDefaultState
    }
}
