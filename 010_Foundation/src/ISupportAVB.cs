/*
 * Exposes a settable AvbStreamMode together with a StreamModeChanged event.
 */
namespace Foundation
{
    public interface ISupportAVB
    {
        event StreamModeChanged StreamModeChanged;
        AvbStreamMode AvbStreamMode { get; set; }
    }
}
