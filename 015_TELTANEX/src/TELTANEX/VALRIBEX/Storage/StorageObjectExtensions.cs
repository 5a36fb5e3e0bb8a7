/*
 * Collects the state variables of an object and all its nested objects breadth-first with a queue.
 * Each object's variables are added in ID order, and parents come before their children.
 */
using System.Collections.Generic;

using Foundation;

namespace TELTANEX.VALRIBEX.Storage
{
   public static class StorageObjectExtensions
   {

      public static List<StateVariable> GetAllStateVariables(this Object saObject)
      {
         var lstSVs = new List<StateVariable>();
         var objectsToSearch = new Queue<Object>();

         // The starting object is included, so its own variables come first in the list.
         objectsToSearch.Enqueue(saObject);

         while(objectsToSearch.Count > 0)
         {
            var obj = objectsToSearch.Dequeue();
            
            foreach(var sv in obj.StateVariables.IDOrderedCollection)
            {
               lstSVs.Add(sv);
            }

            foreach (Object o in obj.Objects)
            {
               objectsToSearch.Enqueue(o);
            }

         }

         return lstSVs;
      }
   }
}
