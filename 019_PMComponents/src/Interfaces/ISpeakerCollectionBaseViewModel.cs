/*
 * Speaker collection contract combining circuitable container and LAC speaker members with
 * handling of mode changes and collection renames, plus a generic flag.
 */
using Caliburn.Micro;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace PMComponents.Interfaces
{
    public interface ISpeakerCollectionBaseViewModel : ICircuitableContainerViewModel, ILACSpeaker, IHandleModeChanged<IModeChangedMessage>, IHandle<CollectionNameChangedEvent>
    {
        bool IsGeneric { get; }
    }
}
