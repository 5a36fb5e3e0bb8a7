/*
 * Device modes; ThirdPartyController is zero and the default value.
 */
namespace Foundation
{
    public enum DeviceModes
    {
        ThirdPartyController,
        WallController,
        VELROVEL,
    }
}
