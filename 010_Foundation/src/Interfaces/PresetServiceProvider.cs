using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml;
using System.Diagnostics;
using Foundation.Interfaces;

namespace Foundation.Interfaces
{
    /// <summary>
    /// This class provides access to the static preset service
    /// so that classes that need access do not have to dependency inject
    /// the presetservice as a constructor parameter. In addition, it makes
    /// the access completely thread-safe
    /// </summary>
    public class PresetServiceProvider
    {
        /// <summary>
        /// Local name of the XML element that carries a serialized preset key.
        /// </summary>
        public const string KEY_XML_ELEMENT_LOCALNAME = "RalrarexPresetKey";

        private static readonly IRalrarexPresetService Default = new NullObjectPresetService();
        private static IRalrarexPresetService _instance;
        /// <summary>
        /// Runs once before first use, so Instance is never null even before startup assigns a
        /// service.
        /// </summary>
        static PresetServiceProvider() { ResetToDefault(); }
        public static void ResetToDefault() { _instance = Default; }


        public static IRalrarexPresetService Instance {
            get { return _instance; }

            // Write-once: only the first assignment after a reset succeeds; any later one fails in
            // debug builds and throws ArgumentException.
            set 
            {
                if(_instance == Default) 
                {
                    _instance = value; 
                }
                // Should never have to assign the preset service more than once in the current release.
                // If this scenario happens, we need to seriously look at what is happeneing with startup,
                // reload, offline mode, and online mode.
                else
                {
                    Debug.Fail("Value for the PresetService has already been set");
                    throw new ArgumentException("Value for the PresetService has already been set");
                }
            }
        }

        /// <summary>
        /// Skips the write-once check, so tests can swap services without resetting first.
        /// </summary>
        public static void SetRalrarexPresetServiceForUnitTestingPurposes(IRalrarexPresetService value)
        {
            _instance = value;
        }

        /// <summary>
        /// Do-nothing service: lookups return null, empty lists, false or 0, and subscriptions and
        /// notifications are ignored.
        /// </summary>
        private class NullObjectPresetService : IRalrarexPresetService 
        {
            /// <summary>
            /// A key that equals nothing, sorts before everything and serializes to an empty string
            /// or an "Empty" element.
            /// </summary>
            private class NullPresetKey : IRalrarexPresetKey
            {
                public string ToXmlAttributeString()
                {
                    return "";
                }

                public void FromXml(XElement r)
                {
                }

                public bool Equals(IVenueElementKey other)
                {
                    return false;
                }

                public int CompareTo(IVenueElementKey other)
                {
                    return -1;
                }

                public XElement ToXml()
                {
                    return new XElement("Empty");
                }
            }

            public IRalrarexPresetKey GenerateKeyFromXML(XElement data)
            {
                return new NullPresetKey();
            }


            public IRalrarexPresetKey GenerateKeyFromLegacyXML(XmlTextReader r)
            {
                return new NullPresetKey();
            }

            public IRalrarexPresetKey GenerateKeyFromString(string data)
            {
                return new NullPresetKey();
            }

            public void Subscribe(IHandlePresetUpdates handler, IRalrarexPresetKey keyInterestedIn)
            {
            }

            public void Unsubscribe(IHandlePresetUpdates handler, IRalrarexPresetKey keyNoLongerInterestedIn)
            {
            }

            public void RecallPreset(IRalrarexPresetKey key)
            {
            }

            public int PresetIndexForKey(IRalrarexPresetKey key)
            {
                return 0;
            }

            /// <summary>
            /// A new empty list on each read, so items added by a caller are lost.
            /// </summary>
            public List<Tuple<IRalrarexPresetKey, string, string>> PresetKeyGroupnamePresetnameTriplets
            { get { return new List<Tuple<IRalrarexPresetKey, string, string>>(); } }

            /// <summary>
            /// Returns true if the SV is in any of the registered presets
            /// </summary>
            public bool SVInAnyPreset(IDeviceStateVariable sv)
            {
                return false;
            }

            /// <summary>
            /// Reports offline and writable, so callers take their offline paths while no real
            /// service is set.
            /// </summary>
            public bool IsOnline { get { return false; } }
            public bool IsReadonly { get { return false; } }

            /// <summary>
            /// This requests the preset view model to be activate as if the user clicked on the tab. This method
            /// should not work in offline mode. (We do not want recall preset or editing to work offline)
            /// </summary>
            public void ActivatePresetVM() 
            {
            }

            /// <summary>
            /// Null returned if sv isn't in preset list
            /// </summary>
            public IFunctionStateVariable FindPresetSV(IRalrarexPresetKey ralrarexPresetKey, IRalrarexPresetKey groupKey)
            {
                return null;
            }

            public IPresetConfigurationBlock FindPresetBlock(IRalrarexPresetKey blockKey)
            { return null; }

            public bool CanShowConfigParameterPresets { get { return false; } }

            /// <summary>
            /// This requests the preset view model to be activate as if the user clicked on the tab. This method
            /// should not work in offline mode. (We do not want recall preset or editing to work offline)
            /// </summary>
            public void ActivatePresetVM(IRalrarexPresetKey groupKey) { }

            /// <summary>
            /// This requests the preset view model to be activate as if the user clicked on the tab. This method
            /// should not work in offline mode. (We do not want recall preset or editing to work offline)
            /// </summary>
            public void ActivatePresetVM(IRalrarexPresetKey groupKey, IRalrarexPresetKey columnKey) { }

            public Tuple<IPresetConfigurationBlock, IPresetConfigurationColumn> FindGroupAndColumnFromId(int id)
            { return null; }
            public IPresetConfigurationColumn FindPresetForKey(IRalrarexPresetKey key)
            { return null; }

            public void Subscribe(IHandleSoundwebPresetGroupNameChanges handler, IRalrarexPresetKey groupKeyInteresetedIn)
            { return; }

            public void Unsubscribe(IHandleSoundwebPresetGroupNameChanges handler, IRalrarexPresetKey groupKeyNoLongerInterestedIn)
            { return; }

            public void NotifySubscribersOfPresetGroupNameChange(IRalrarexPresetKey groupKey, string newName, string oldName="")
            { return; }

            public IPresetFieldModel FindPresetField(IRalrarexPresetKey columnKey, IVenueElementKey svKey)
            { return null; }


            public void Subscribe(IHandleGeneralPresetEvents handler)
            {
            }

            public void Unsubscribe(IHandleGeneralPresetEvents handler)
            {
            }

            public void NotifySubscribersOfNewPresets(List<IPresetConfigurationColumn> newPresets)
            {
            }

            public bool NodeHasSVsInAnyPreset(IVenueElementKey nodeKey)
            {
                return false;
            }

            public void Subscribe(IHandledAllParameterPresetChangedEvents handler)
            {
            }

            public void Unsubscribe(IHandledAllParameterPresetChangedEvents handler)
            {
            }


            /// <summary>
            /// Null rather than an empty element; callers that save presets must handle a missing
            /// result.
            /// </summary>
            public XElement GetPresetsXML()
            {
                return null;
            }


            public void LoadPresetsFromXML(XElement presetsXML)
            {
            }
        }
    }
}
