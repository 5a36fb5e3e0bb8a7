/*
 * Settable flag telling whether the CCP designer is currently visible.
 */
namespace Foundation.Interfaces
{
    public interface IHaveCCPDesignerVisibilityInfo
    {
        bool IsCCPDesignerVisible { get; set; }
    }
}
