using System.Xml;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
   /// <summary>
   /// One venue preset (recall) of the venue: its number and name. The collection that holds it
   /// subscribes for changes and is told when either changes.
   /// </summary>
   public class MasterVenueRecall : System.IDisposable
   {
      private string _name;
      private ushort _uVenueRecall;
      private IObserveVenueRecalls _observer;

      public MasterVenueRecall(string name, ushort uVenueRecall)
      {
         _name = name;
         _uVenueRecall = uVenueRecall;
      }

      public string Name
      {
         get { return _name; }
         set
         {
            if (_name != value)
            {
               _name = value;
               NotifyChange();
            }
         }
      }

      public ushort uVenueRecall
      {
         get { return _uVenueRecall; }
         set
         {
            if (_uVenueRecall != value)
            {
               _uVenueRecall = value;
               NotifyChange();
            }
         }
      }

      public void SubscribeForChanges(IObserveVenueRecalls observer)
      {
         _observer = observer;
      }

      /// <summary>
      /// Stops telling the collection of changes.
      /// </summary>
      public void Dispose()
      {
         _observer = null;
      }

      /// <summary>Writes the element that MasterVenueRecallCollection.FromXml reads back.</summary>
      public void ToXml(XmlTextWriter w)
      {
         w.WriteStartElement("MasterVenueRecall");
         w.WriteAttributeString("uVenueRecall", XmlConvert.ToString(_uVenueRecall));
         w.WriteAttributeString("Name", _name);
         w.WriteEndElement();
      }

      private void NotifyChange()
      {
         if (_observer != null)
         {
            _observer.AppriseOfNameOrNumberChange(this);
         }
      }
   }
}
