/*
 * Turns dropped drag-and-drop data into a product list. When the data carries a DeviceToolboxItem
 * with product info, the same IProductInfo is added ProductQuantity times, so a quantity of 3
 * gives three references to one object. Null data, other formats, or a quantity of zero or less
 * give an empty list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Utilities;

using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents.ViewModels
{
    public abstract class VenueContainerModel
    {
        public static List<IProductInfo> GetProductInfo(IDataObject dataObject)
        {
            var productInfoList = new List<IProductInfo>();
          
            if (dataObject == null)
            {
                return productInfoList;
            }
            if(dataObject.GetDataPresent(typeof(DeviceToolboxItem)))
            {
                var dp = dataObject.GetData(typeof(DeviceToolboxItem)) as DeviceToolboxItem;
                if(dp!=null && dp.ProductInfo != null)
                { 
                    for (var i=0; i<dp.ProductQuantity; i++)
                    {
                        productInfoList.Add(dp.ProductInfo);
                    }    
                }
            }            
            return productInfoList;
        }
    }


}
