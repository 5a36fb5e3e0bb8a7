using Foundation.Interfaces;
using System.Collections.Generic;
using System.Windows;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A static helper class that provides helpful methods to be used in conjunction with the ProvideData method of the 
    /// IDragSource interface.
    /// </summary>
    public static class ExplorerProvideDataHelper
    {
        /// <summary>
        /// Generates a data object list from a set of tree view items.
        /// </summary>
        /// <param name="parent">The parent of all children explorer items that will be used when calling
        /// ProvideDataObject.</param>
        /// <returns>A list of IDataObjects.</returns>
        public static List<IDataObject> GenerateDataObjectListFromChildren(ITreeViewItem parent)
        {
            List<IDataObject> dataObjectList = new List<IDataObject>();

            foreach (ITreeViewItem childItem in parent.Children)
            {
                // A child that already provides an IDataObject is used as it is; any other
                // non-null object is wrapped in a DataObject, and null results are skipped.
                IDataObject objectTest = childItem.ProvideDataObject() as IDataObject;

                if (objectTest != null)
                {
                    dataObjectList.Add(objectTest);
                }
                else
                {
                    object objectSource = childItem.ProvideDataObject();

                    if (objectSource != null)
                    {
                        dataObjectList.Add(new DataObject(objectSource));
                    }
                }
            }

            return dataObjectList;
        }
    }
}
