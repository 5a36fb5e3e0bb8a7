/*
 * Describes a device type: its images, order, group, flags for composite, passive, blank, grouping
 * and venue data support, child device names, custom type, default panel name, about text and
 * speaker container constraint. It persists as XML, is disposable, and can be checked against
 * another device info for a generic speaker conflict.
 */
using System;
using System.Collections.Generic;
using Utilities;

namespace Foundation.Interfaces
{
	public interface IDeviceInfo
        : IBasicDeviceInfo,
        ILinqXml,
        IDisposable
	{
        /// <summary>
        /// The new keyword hides a same-named member inherited from IBasicDeviceInfo; here both
        /// block versions are read-only.
        /// </summary>
        new ushort AvbListenerBlockVersion { get; }
        new ushort AvbTalkerBlockVersion { get; }

        List<string> ChildDevices { get; }
		CustomDeviceType CustomType { get; }
		string DefaultPanelName { get; }
		bool ImplementsVenueData { get; }
		bool ImplementsVenueDataV3 { get; }

        bool IsComposite { get; }
		bool IsPassive { get; }
		bool IsBlank { get; }
		bool IsTourManagerDevice { get; }
		ushort Order { get; }
        /// <summary>
        /// Marked Obsolete, so calls compile with a warning; it reads the definition from a
        /// StringReader and returns a bool.
        /// </summary>
        [Obsolete("This shouldn't be called by anything but the DeviceInfoManager")]
		bool ReadDeviceInfo(System.IO.StringReader sr);
		bool SupportsGrouping { get; }

        string SystemViewImage { get; }
        string ToolboxImage { get; }
        string TreeviewImage { get; }
        string AlternateImage { get; }
		string VenueDataAwareVersion { get; set; }
		string VenueDataV3AwareVersion { get; set; }

		string AboutDevice { get; }

        string PMGroup { get; }
        SpeakerContainers PMSpeakerContainerConstraint { get; }

        IGenericSpeaker GenericSpeaker { get; }
        bool IsGenericSpeakerConflict(IDeviceInfo other);

        bool SuppressArrayFrame { get; }

        bool IsSpeakerCS { get; }
    }
}
