using System.Collections.Generic;
using System.Windows.Media;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
   /// <summary>
   /// A rack layout kept in the rack library and in venue files: its devices (product and
   /// amplifier model per slot), the bandpass label of every channel in slot order, and its image.
   /// </summary>
   public interface IRackTemplate : ILinqXml
   {
      string Name { get; }
      int NumberOfDevices { get; }
      string ProductName { get; }
      List<string> ProductNames { get; }
      List<string> AmplifierModels { get; }
      List<string> BandpassLabels { get; }
      ImageSource RackImage { get; }
   }

   public delegate void TemplateRemovedEvent(IRackTemplate template);

   public delegate void TemplateReplacedEvent(IRackTemplate oldTemplate, IRackTemplate newTemplate);
}
