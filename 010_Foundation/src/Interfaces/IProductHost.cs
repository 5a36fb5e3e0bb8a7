namespace Foundation.Interfaces
{
	/// <summary>
	/// Defines a host to add products to the venue.
	/// </summary>
	public interface IProductHost
	{
      void AddProduct(IProductInfo product);
      void LoadingProductsCompleted();
	  bool IsDeviceUnsupported(string productName);
	}
}
