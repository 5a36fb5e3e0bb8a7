/*
 * Two comparers that sort toolbox items, one by product name and one by Order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;

namespace PMComponents.ViewModels
{
    public class ProductNameCompare : IComparer<IDeviceToolboxItem>
    {
        public int Compare(IDeviceToolboxItem x, IDeviceToolboxItem y)
        {
            // String.Compare is culture-sensitive and puts a null name before any other name.
            return String.Compare(x.ProductName, y.ProductName);
        }
    }
    public class OrderCompare : IComparer<IDeviceToolboxItem>
    {
        public int Compare(IDeviceToolboxItem x, IDeviceToolboxItem y)
        {
            return x.Order.CompareTo(y.Order);
        }
    }
}
