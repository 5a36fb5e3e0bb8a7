using System.IO;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Products
{
    /// <summary>
    /// Fills the program's product catalogue at startup: the amplifiers the program makes itself,
    /// then every product description the product factory finds (passive, blank and composite
    /// devices, generic speakers), then the products of each device library in the program's
    /// devices folder (its node factory's), each handed to this host, which adds it to the catalogue.
    /// </summary>
    public class DllLoader : IProductHost, IStartupDependency
    {
        private readonly ProductInfoCollection _products;
        private readonly IProductFactory _productFactory;

        public DllLoader(ProductInfoCollection products, IProductFactory productFactory)
        {
            _products = products;
            _productFactory = productFactory;
        }

        public void Start()
        {
            PMAmplifierSVTableBasic.LoadAmplifiers(this);
            _productFactory.LoadPassives(this, _products);
            foreach (string library in Directory.GetFiles(TeltaNexStrings.DEVICE_INFO_PATH, "*.dll"))
            {
                AbstractNodeFactory.GetNodeFactoryForAssembly(AssemblyLoader.GetAssembly(library))?.LoadProducts(this);
            }
            LoadingProductsCompleted();
        }

        /// <summary>
        /// A product whose name the catalogue already holds is not added again.
        /// </summary>
        public void AddProduct(IProductInfo product)
        {
            if (IsDeviceUnsupported(product.ProductName))
            {
                return;
            }
            _products.Add(product);
        }

        /// <summary>
        /// The catalogue is complete once the factory is done; nothing more is loaded later.
        /// </summary>
        public void LoadingProductsCompleted()
        {
        }

        /// <summary>
        /// A product without a name, or one whose name the catalogue already holds, cannot be
        /// loaded.
        /// </summary>
        public bool IsDeviceUnsupported(string productName)
        {
            return string.IsNullOrEmpty(productName) || _products.Contains(productName);
        }
    }
}
