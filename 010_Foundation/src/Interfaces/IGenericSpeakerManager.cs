using System.Collections.ObjectModel;
using System.Xml;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Insures that all the user created generics are preserved by the application and stored in 
    /// a .hqe file
    /// </summary>
    public interface IGenericSpeakerManager : ILinqXml
    {
        /// <summary>
        /// User created device info is passed into the venue file dialogs
        /// </summary>
        ObservableCollection<IDeviceInfo> UserCreatedDevices { get; }

        /// <summary>
        /// Adds device info into the manager
        /// </summary>
        /// <param name="deviceInfo">deviceInfo</param>
        void Add(IDeviceInfo deviceInfo);

        /// <summary>
        /// Deletes device info
        /// </summary>
        void Delete(IDeviceInfo deviceInfo);

        /// <summary>
        /// Checks to see if the GenericSpeaker name conflicts with any of the
        /// generic speakers in the library
        /// </summary>
        /// <returns>True/False</returns>
        bool IsGenericSpeakerConflict(IDeviceInfo info);

        /// <summary>
        /// This method determines if the model of the GenericSpeaker is already being used.
        /// </summary>
        /// <returns>True or False</returns>
        bool DeviceNameInUse(string model);

        /// <summary>
        /// This method imports a list of GenericSpeakers, overwriting all current GenericSpeakers.
        /// </summary>
        void ImportLibrary();


        /// <summary>
        /// This method exports the library of GenericSpeakers.
        /// </summary>
        void ExportLibrary();

        /// <summary>
        /// This method deletes all GenericSpeakers in the library.
        /// </summary>
        void ClearLibrary();

        /// <summary>
        /// This method imports an individual GenericSpeaker.
        /// </summary>
        void Import();

        /// <summary>
        /// This method exports an individual GenericSpeaker.
        /// </summary>
        void Export();
        /// <summary>
        /// Streams the user library to and from XML; this is separate from the ILinqXml form.
        /// </summary>
        void ToXml(XmlTextWriter writer);
        void FromXml(XmlTextReader r);
        /// <summary>
        /// Writes only the templates that are actually used.
        /// </summary>
        void SerializeUsedTemplates(XmlTextWriter writer);
    }
}
