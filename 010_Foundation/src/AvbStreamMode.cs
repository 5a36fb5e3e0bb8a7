/*
 * AVB stream modes; StreamReservation is zero and the default value.
 */
namespace Foundation
{
    public enum AvbStreamMode
    {
        StreamReservation,
        Endpoint,
        Auto,
        Unknown,
        MultiCast,
        Direct,
    }
}
