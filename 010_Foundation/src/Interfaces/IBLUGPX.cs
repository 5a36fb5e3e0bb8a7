/*
 * Node contract combining control ports, device XML files, a parameter queue, configuration,
 * wiring, sample rate and HiQnet link hosting, plus a list of LEDs.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IBLUGPX : ISoundwebLondonNode, IHaveControlPorts, IHaveDeviceXMLFiles, ISendParameterQueue, INeedInitialConfiguration, ICannotBePastedOnNewSurface, IConfigurableNode, IWirableNode, IHaveSampleRate, ICanHostHiQnetLinks, IHaveConfigurationMarker
    {
        List<IBluLED> LEDs { get; set; }
    }
}
