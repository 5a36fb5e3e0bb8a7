/*
 * Implements IGenericSpeakerFactory by returning a new GenericSpeaker on each call; nothing is
 * cached or shared between calls.
 */
using Caliburn.Micro;

using Explorer.ViewModels;

using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Interfaces.Venue;

using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
   public class GenericSpeakerFactory : IGenericSpeakerFactory 
   {
      public IGenericSpeaker CreateGenericSpeaker()
      {
          return new GenericSpeaker();
      }

   }

}
