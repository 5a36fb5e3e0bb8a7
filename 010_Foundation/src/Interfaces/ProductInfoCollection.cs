using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The program's product catalogue: the product infos loaded at startup, keyed by product name.
    /// A product answers to its node class name and to its secondary class names.
    /// </summary>
    public class ProductInfoCollection
    {
        private readonly Dictionary<string, IProductInfo> _products = new Dictionary<string, IProductInfo>();

        /// <summary>
        /// The product of the name; null if the catalogue holds none.
        /// </summary>
        public IProductInfo this[string productName]
        {
            get
            {
                IProductInfo product;
                return productName != null && _products.TryGetValue(productName, out product) ? product : null;
            }
        }

        public Dictionary<string, IProductInfo>.KeyCollection Keys
        {
            get { return _products.Keys; }
        }

        public Dictionary<string, IProductInfo>.ValueCollection Collection
        {
            get { return _products.Values; }
        }

        public void Add(IProductInfo product)
        {
            _products.Add(product.ProductName, product);
        }

        public bool Contains(string productName)
        {
            return productName != null && _products.ContainsKey(productName);
        }

        public void Remove(string productName)
        {
            _products.Remove(productName);
        }

        /// <summary>
        /// The product of the given product name or, failing that, of the given class name; null if none.
        /// </summary>
        public IProductInfo FindProductClassName(string name)
        {
            IProductInfo product;
            if (name != null && _products.TryGetValue(name, out product))
            {
                return product;
            }
            return GetProdInfoFromClassName(name);
        }

        /// <summary>
        /// The first product whose node class name, or one of whose secondary class names, is the given one; null if none.
        /// </summary>
        public IProductInfo GetProdInfoFromClassName(string className)
        {
            return _products.Values.FirstOrDefault(p => p.NodeClassName == className)
                ?? _products.Values.FirstOrDefault(p => HasClassName(p, className));
        }

        /// <summary>
        /// The class name that the given class ID stands for; null if no product has it.
        /// </summary>
        public string GetClassNameFromClassID(ushort classID)
        {
            foreach (IProductInfo product in _products.Values)
            {
                if (product.NodeClassID == classID)
                {
                    return product.NodeClassName;
                }
                int index = product.SecondaryClassIDs == null ? -1 : Array.IndexOf(product.SecondaryClassIDs, classID);
                if (index >= 0 && product.SecondaryClassNames != null && index < product.SecondaryClassNames.Length)
                {
                    return product.SecondaryClassNames[index];
                }
            }
            return null;
        }

        /// <summary>
        /// True when the two class names are the same or name classes of one product
        /// (e.g. "LOUIS8D" and "LOUIS8D-3").
        /// </summary>
        public bool IsEquivalentClassName(string className1, string className2)
        {
            if (string.Equals(className1, className2))
            {
                return true;
            }
            return _products.Values.Any(p => HasClassName(p, className1) && HasClassName(p, className2));
        }

        private static bool HasClassName(IProductInfo product, string className)
        {
            return product.NodeClassName == className
                || (product.SecondaryClassNames != null && product.SecondaryClassNames.Contains(className));
        }
    }
}
