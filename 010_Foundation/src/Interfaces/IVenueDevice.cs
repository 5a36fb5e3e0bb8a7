namespace Foundation.Interfaces
{
    public interface IVenueDevice : IVenueItem
    {
        string ClassName { get; }
        string ParentPath { get; }
        bool DimBluLinkDevice { get; }
        IProductInfo ProductInfo { get; }
        System.Drawing.Image ItemImage { get; }
    }
}
