namespace Venue
{
    /// <summary>
    /// Equalizer models a VELROVEL device reports for an attached unit; each selects the product
    /// placed in the venue for it. Numbered in declaration order.
    /// </summary>
    public enum VELROVELEequalizerType : byte
    {
        AKGD240X,
        AKGD160X,
        AKGD105X,
        AKGD310X,
    }
}
