/*
 * Builds product metadata and IVenueDevice instances, with devices coming either from an
 * XmlTextReader or from an assembly type plus a stream, while LoadPassives feeds an IProductHost.
 */
using System.IO;
using System.Reflection;
using System.Xml;

namespace Foundation.Interfaces
{
	public interface IProductFactory
	{
		IProductInfo CreateProductInfo();
		void LoadPassives(IProductHost host, ProductInfoCollection _prodInfo);
      IVenueDevice CreateProduct(string name, string productName, ushort id, XmlTextReader r);
      IVenueDevice CreateProduct(Assembly assm, System.Type type, ushort id, Stream stream);
      IVenueDevice CreateProduct(string name, string productName, XmlTextReader r, bool preserveAddr);
	}
}
