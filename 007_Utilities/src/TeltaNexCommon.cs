using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Helpers the venue and its containers share.
    /// </summary>
    public static partial class TeltaNexCommon
    {
        /// <summary>
        /// True when the dragged data holds, under one of its formats, an object that implements
        /// the interface of the given full name; that format is handed back. The interfaces all
        /// stand in this program now, so the name of the assembly they once came from is not
        /// needed to find them.
        /// </summary>
        public static bool DoesIObjectDataImplementInterface(this IDataObject data, string interfaceFullName, string assemblyName, out string format)
        {
            format = null;
            if (data == null)
                return false;
            foreach (string candidate in data.GetFormats())
            {
                object item;
                try
                {
                    item = data.GetData(candidate);
                }
                catch (Exception)
                {
                    continue;
                }
                if (item != null && item.GetType().GetInterfaces().Any(i => i.FullName == interfaceFullName))
                {
                    format = candidate;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// What a drag onto a container carries: surface items being moved, or a product from the
        /// toolbox (each null when the drag holds none).
        /// </summary>
        public static void GetDragDropInfoForRacks(out List<IMovable> movables, out QuantityItem<IProductInfo> product, DragEventArgs e)
        {
            movables = e.Data.GetData(typeof(List<IMovable>)) as List<IMovable>;
            product = e.Data.GetData(typeof(QuantityItem<IProductInfo>)) as QuantityItem<IProductInfo>;
        }

        /// <summary>
        /// Sorts the list in place; items that compare equal keep their order.
        /// </summary>
        public static void InsertionSort<T>(List<T> list, Comparison<T> comparison)
        {
            for (int i = 1; i < list.Count; i++)
            {
                T item = list[i];
                int j = i - 1;
                while (j >= 0 && comparison(list[j], item) > 0)
                {
                    list[j + 1] = list[j];
                    j--;
                }
                list[j + 1] = item;
            }
        }

        /// <summary>
        /// Brings a scale saved in the older 0..1 range into the range min..max of today's zoom:
        /// 0 gives min, 1 gives max, and values outside 0..1 are held at the bounds.
        /// </summary>
        public static void UpconvertScale(ref double scale, double min, double max)
        {
            scale = min + (max - min) * Math.Max(0.0, Math.Min(1.0, scale));
        }
    }
}
