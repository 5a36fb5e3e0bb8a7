using Foundation.Interfaces.Events.Messages.Base;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface can be used/exposed by Plugins.
    /// </summary>
    public interface ISoundwebLondonObject : IWirableObject, INeedContext<ISoundwebLondonVirtualDevice>
    {
        /// <summary>
        /// The sub-configuration this object sits in.
        /// </summary>
        ISubConfiguration Subconfiguration { get; }

    }
}
