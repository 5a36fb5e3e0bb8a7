/*
 * View-model contract for an IProcessingObject that can be wired, has connectors and receives
 * ResetPoHighlightEvent through IHandle.
 */
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
   public interface IProcessingObjectViewModel :
      IWirableViewModel,
      IHaveConnectors,
      IHandle<ResetPoHighlightEvent>
	{
      void HighlightSelfAndUnhilightAllOthers();
      IProcessingObject ProcessingObjectInstance { get; }
	}
}
