/*
 * Names four ID creation behaviors; their values are set explicitly and are not consecutive.
 */
namespace Foundation.Interfaces
{
    public enum IDCreationBehaviorType
    {
        NewGuidAsID = 1,
        IQNetAddressAsID = 2,
        SVAddressAsID = 5,
        KeyAsID = 13
    }
}
