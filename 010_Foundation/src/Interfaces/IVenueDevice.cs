/*
 * Venue item that is a device, with a class name, parent path, product info and image, and it
 * streams to XML.
 */
namespace Foundation.Interfaces
{
    public interface IVenueDevice : IVenueItem, IStreamXml
    {
        string ClassName { get; }
        string ParentPath { get; }
        bool DimBluLinkDevice { get; }
        IProductInfo ProductInfo { get; }
        System.Drawing.Image ItemImage { get; }
    }
}
