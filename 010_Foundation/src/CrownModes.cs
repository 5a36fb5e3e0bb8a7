/*
 * One mode, ConfigureControlPorts, which is zero and therefore the default.
 */
namespace Foundation
{
    public enum CrownModes
    {
        ConfigureControlPorts,
    }
}
