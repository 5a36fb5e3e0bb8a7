/*
 * Holds the ten services that an explorer-item factory for combinable room groups works with. The
 * class has no members beyond these fields and the constructor, which copies each argument into
 * its field.
 */
using System.Net.NetworkInformation;
using Caliburn.Micro;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Venue;
using Venue.Models;

namespace PMShell
{
    public class CombinableGroupExplorerItemFactory : ICombinableGroupExplorerItemFactory
    {
        private IBehaviorStore _behaviorStore;
        private IRoomSelectionAndHighlightingService _roomSelectionService;
        private ICombinableRoomManager _combinableRoomManager;
        private IActiveDocumentTracker _activeDocumentTracker;
        private IEventAggregator _eventAggregator;
        private IProcessingObjectFactory _poFactory;
        private IStateMachine _stateMachine;
        private IRoomGroupsToPOMappingStore _roomGroupsToPOMappingStore;
        private IRoomConfigManager _roomConfigManager;
        private IWindowGovernor _windowGovernor;

        /// <summary>
        /// Arguments are stored as given, with no null check, so a null service shows up only when
        /// something later reads that field. The fields are not readonly, so code inside the class
        /// could still replace them after construction.
        /// </summary>
        public CombinableGroupExplorerItemFactory(IBehaviorStore behaviorStore,
            IRoomSelectionAndHighlightingService roomSelectionService, ICombinableRoomManager combinableRoomManager,
            IActiveDocumentTracker activeDocumentTracker, IEventAggregator eventAggregator,
            IProcessingObjectFactory poFactory, IStateMachine stateMachine,
            IRoomGroupsToPOMappingStore roomGroupsToPOMappingStore,
            IRoomConfigManager roomConfigManager, IWindowGovernor windowGovernor)
        {
            _behaviorStore = behaviorStore;
            _roomSelectionService = roomSelectionService;
            _combinableRoomManager = combinableRoomManager;
            _activeDocumentTracker = activeDocumentTracker;
            _eventAggregator = eventAggregator;
            _poFactory = poFactory;
            _stateMachine = stateMachine;
            _roomGroupsToPOMappingStore = roomGroupsToPOMappingStore;
            _roomConfigManager = roomConfigManager;
            _windowGovernor = windowGovernor;
        }
    }
}
