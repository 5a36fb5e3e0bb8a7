/*
 * Processing object with a settable bundle number that cannot be added to sub configurations.
 */
namespace Foundation.Interfaces
{
    public interface ICobranetBundle : IProcessingObject, ICantBeAddedToSubConfigurations
    {
        int BundleNumber { get; set; }
    }
}
