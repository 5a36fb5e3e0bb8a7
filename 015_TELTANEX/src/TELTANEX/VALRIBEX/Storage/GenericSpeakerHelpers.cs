/*
 * Turns a generic speaker's chosen preset files into stored state-variable values, and later
 * writes those values onto a real amplifier. AddGenericSpeaker first runs GetPresetSVs, which
 * loads each band's file into one temporary amplifier node per model and walks its presets. During
 * that walk ParsePresetCallback records matching values into the band entry held in the static
 * _channel and _presetData, which must be set before each traversal. The speaker's device info is
 * then saved as XML, registered and loaded. LoadPreset picks the band entry that fits a bandpass
 * and amplifier, maps each value to the right state variable for the target channel and applies
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Linq;

using EventLog;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class GenericSpeakerHelpers
    {
        public readonly static string GenericBrandName = "Generic";
        public readonly static string ITech4 = GenericSpeakerBand.ITECH_FOUR_CHANNEL_MODEL_NAME;
        public readonly static string ITECH_HD = GenericSpeakerBand.ITECH_HD_MODEL_NAME;
        /// <summary>
        /// These carry the current band entry into ParsePresetCallback, since the callback receives
        /// only the object, the variable and the channel; they have meaning only during a traversal
        /// in GetPresetSVs.
        /// </summary>
        private static int _channel;
        private static ISpeakerPresetData _presetData;

        public static IDeviceInfo AddGenericSpeaker(IProductHost host, GenericSpeaker speaker,
            IGenericSpeakerManager genericSpeakerManager)
        {
            if (!Directory.Exists(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH))
            {
                Directory.CreateDirectory(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH);
            }

            // Must run before the device info is created, so that each band entry already holds
            // its SV values.
            GetPresetSVs(speaker);

            global::Utilities.DeviceInfo info = global::Utilities.DeviceInfo.CreateGenericDeviceInfo(speaker);

            // For example, a speaker named Main is saved as Generic.Main.deviceinfo, and
            // FileMode.Create overwrites any existing file of that name.
            string fileName = string.Format("{0}.{1}.deviceinfo", GenericBrandName, speaker.Name);
            string fullPath = Path.Combine(TeltaNexStrings.GENERIC_SPEAKER_INFO_PATH, fileName);

            FileStream fs = new FileStream(fullPath, FileMode.Create);
            // Disposing the writer also closes the underlying FileStream.
            using (XmlTextWriter w = new XmlTextWriter(fs, null))
            {
                w.Formatting = Formatting.Indented;
                w.IndentChar = '\t';
                w.Indentation = 1;
                info.ToXml(w);
            }

            genericSpeakerManager.Add(info);
            PassiveDeviceLoader.LoadGenericSpeaker(host, speaker, info);
            return info;
        }

        private static void GetPresetSVs(GenericSpeaker speaker)
        {
            // Each band receives the spaced spelling and maps it to the four-channel constant; the
            // same spelling is also the model used to create the temporary device.
            string[] ampModelNames = {
                                         "I-Tech 4x3500 HD",
                                         ITECH_HD,
                                         "I-Tech Series",
                                     };
            Dictionary<string, Node> ampMap = new Dictionary<string, Node>();
            try
            {
                // Values are turned into text while the serialization culture is pushed, and
                // LoadPreset pushes the same culture when parsing them back.
                TeltaNexCulture.PushSerializationVenueCulture();

                foreach (var band in speaker.Bands)
                {
                    foreach (string ampModel in ampModelNames)
                    {
                        ISpeakerPresetData d = band.SpeakerPresetData(ampModel);
                        if (d == null)
                            continue;
                        Node amp1;
                        // One temporary device per model is created on first need and reused by
                        // later bands.
                        if (ampMap.ContainsKey(ampModel))
                        {
                            amp1 = ampMap[ampModel];
                        }
                        else
                        {
                             amp1 = NodeCollectionManager.Instance.SATestEngine_InsertDevice(
                                     ampModel, String.Empty) as Node;
                            ampMap[ampModel] = amp1;
                        }
                        IPresetParser amp = amp1 as IPresetParser;
                        TelnetLog.Assert(amp != null);
                        // Set before the traversal so the callback filters by this entry's channel
                        // and appends to its SVData.
                        _channel = d.Channel;
                        _presetData = d;
                        // The file is loaded and recalled through the same number, 3, before the
                        // traversal.
                        amp.PresetFromFile(d.File, 3);
                        amp.RecallPresetFromPM(3);
                        amp.PMPresets_Traverse(ParsePresetCallback);
                    }
                }
            }
            finally
            {
                TeltaNexCulture.PopVenueCulture();
                // Every temporary device is removed and _presetData is cleared, even when a load
                // throws.
                foreach (var pair in ampMap)
                {
                    NodeCollectionManager.Instance.SATestEngine_RemoveDevice(pair.Value);
                }
                _presetData = null;
            }
        }

        private static void ParsePresetCallback(Object obj, StateVariable sv, byte channel)
        {
            // Channel 0 values are kept for every band, other values only on a channel match; for
            // example, an entry on channel 2 keeps values reported for 0 and 2.
            if (channel == 0 || channel == _channel)
            {
                string dataString;
                // Byte-buffer and encoded-string values are stored as base64, the form LoadPreset
                // decodes.
                if (sv.DataType == eSvValueTypes.SVVT_BYTE_BUFFER || sv.DataType == eSvValueTypes.SVVT_ENCODED_STRING)
                    dataString = Convert.ToBase64String(sv.Value as byte[]);
                else
                    dataString = sv.Value.ToString();
                dataString = dataString.Replace("\0", String.Empty);
                uint objAddr = obj.Address;
                _presetData.SVData.Add(new PresetSVData()
                                           {
                                               ObjAddr = objAddr,
                                               SVID = sv.ID,
                                               DataType = (int)sv.DataType,
                                               StringValue = dataString
                                           });
            }
        }

        public static void LoadPreset(IBandpass bandpass, IVenueElementKey ampNodeKey, int ampChannel, IGenericSpeaker genSpeaker)
        {
            Node amp = NodeCollectionManager.Instance.GetNodeByKey(ampNodeKey) as Node;
            // The name is built from the speaker name and the bandpass type, and it becomes
            // "error" if finding or applying the data throws.
            string name = String.Format("{0} {1}", genSpeaker.Name, bandpass.Type);
            try
            {
                var range = FindCorrectPresetData(bandpass, amp, genSpeaker);
                if (range != null)
                {
                    LoadPreset(range, amp, ampChannel);
                }
            }
            catch (Exception ex)
            {
                TeltaNexLog.Log(0, logType.eError, logCategory.eDevice, logPriority.Normal, DateTime.Now, "GenericSpeakerHelpers.LoadPreset", ex.ToString());
                name = "error";
            }
            // PresetInfo is set even when no data was found or loading failed, and the associated
            // bandpass receives the same object.
            bandpass.PresetInfo = new PresetInfo(amp.Key, ampChannel, name);
            IBandpass asBandpass = bandpass.AssociatedBandpass;
            if (asBandpass != null)
            {
                asBandpass.PresetInfo = bandpass.PresetInfo;
            }
        }

        private static ISpeakerPresetData FindCorrectPresetData(IBandpass bandpass, Node ampNode, IGenericSpeaker genSpeaker)
        {
            // Preferred case: the band at the bandpass's index has data for this amplifier's
            // product name and a compatible type.
            if (genSpeaker.Bands.Count > bandpass.Index)
            {
                IGenericSpeakerBand band = genSpeaker.Bands[bandpass.Index];
                ISpeakerPresetData b = band.SpeakerPresetData(ampNode.ProductName);
                if (b != null && BandpassTypesTests.IsCompatible(band.Type, bandpass.Type))
                {
                    return b;
                }
            }
            // Fallback scan: for example, Index 1 gives presetChannel 2, so with compatible bands
            // on channels 1 then 2 the first is remembered and the second returned; with no
            // channel match the first compatible band is used, and with no compatible band the
            // result is null.
            int presetChannel = bandpass.Index + 1;
            ISpeakerPresetData firstChoice = null;
            foreach (var band in genSpeaker.Bands)
            {
                ISpeakerPresetData data = band.SpeakerPresetData(ampNode.ProductName);
                if (data == null)
                    continue;
                if (BandpassTypesTests.IsCompatible(band.Type, bandpass.Type))
                {
                    if (firstChoice == null)
                    {
                        firstChoice = data;
                        if (data.Channel != presetChannel)
                            continue;
                        return firstChoice;
                    }

                    // A later band whose channel matches is returned in place of the first
                    // compatible band.
                    if (data.Channel == presetChannel)
                        return data;
                }
            }
            return firstChoice;
        }

        private static void LoadPreset(ISpeakerPresetData data, Node amp, int ampCh)
        {
            try
            {
                TeltaNexCulture.PushSerializationVenueCulture();
                foreach (var svData in data.SVData)
                {
                    StateVariable sv = LookupStateVariable(amp, svData, ampCh);
                    if (sv != null)
                    {
                        // Narrowing to byte before the enum cast keeps only the low byte of the
                        // stored type code.
                        eSvValueTypes dataType = (eSvValueTypes)(byte)svData.DataType;
                        if (dataType == eSvValueTypes.SVVT_BYTE_BUFFER || dataType == eSvValueTypes.SVVT_ENCODED_STRING)
                        {
                            byte[] bytes = Convert.FromBase64String(svData.StringValue);
                            sv.SetValue(null, bytes);
                        }
                        else
                        {
                            // A non-empty InternalPassword already on the amplifier is kept, so
                            // the stored value is applied only over an empty one.
                            if (sv.Name.Equals("InternalPassword") &&
                                !String.IsNullOrEmpty(sv.Value.ToString()))
                                continue;
                            sv.SetValue(null, SVTypeConverter.Cast(dataType, svData.StringValue));
                        }
                        // Each applied value is announced to the application and flagged as
                        // manually set.
                        sv.FireAppNotification(null, eSvChangeType.SvctInAppObjectList);
                        sv.Flags |= SVFLAGS.MANUALLY_SET;
                    }
                }
            }
            finally
            {
                TeltaNexCulture.PopVenueCulture();
            }
        }

        private static StateVariable LookupStateVariable(Node amp, IPresetSVData svData, int ampCh)
        {
            StateVariable sv;
            // Object address 0 marks a node-manager variable addressed by SVID alone; these are
            // moved between channels by SVID range or by name.
            if (svData.ObjAddr == 0)
            {
                sv = amp.NodeManager.StateVariables[svData.SVID];
                if (sv.Name.StartsWith("Filter"))
                {
                    // Filter SVIDs 5000–5274 shift by +280 for channel 2 (5010 becomes 5290), and
                    // 5280–5554 shift by −280 for channel 1. SVIDs 5560–5594 shift by +40 for
                    // channel 2, and 5600–5634 by −40 for channel 1. The chain below tests the
                    // original SVID, so a value is shifted at most once.
                    if (svData.SVID >= 5000 && svData.SVID <= 5274 && ampCh == 2)
                    {
                        sv = amp.NodeManager.StateVariables[(UInt16)(svData.SVID + 280)];
                    }
                    if (svData.SVID >= 5560 && svData.SVID <= 5594)
                    {
                        if (ampCh == 2)
                            sv = amp.NodeManager.StateVariables[(UInt16)(svData.SVID + 40)];
                    }
                    else if (svData.SVID >= 5280 && svData.SVID <= 5554)
                    {
                        if (ampCh == 1)
                            sv = amp.NodeManager.StateVariables[(UInt16)(svData.SVID - 280)];
                    }
                    else if (svData.SVID >= 5600 && svData.SVID <= 5634 && ampCh == 1)
                    {
                        sv = amp.NodeManager.StateVariables[(UInt16)(svData.SVID - 40)];
                    }
                }
                else if (sv.Name.StartsWith("Channel 1") && ampCh == 2)
                {
                    // Substring(9) drops the nine-character prefix, so "Channel 1 Gain" on channel
                    // 2 becomes "Channel 2 Gain"; any other channel number leaves the variable as
                    // found.
                    string tail = "Channel 2" + sv.Name.Substring(9);
                    sv = FindStateVariableByName(amp, tail);
                }
                else if (sv.Name.StartsWith("Channel 2") && ampCh == 1)
                {
                    string tail = "Channel 1" + sv.Name.Substring(9);
                    sv = FindStateVariableByName(amp, tail);
                }
            }
            else
            {
                FourByte fb = new FourByte {uval = svData.ObjAddr};
                if (fb.b0 != 0 && fb.b0 != ampCh)
                {
                    fb.b0 = (byte)ampCh;
                }

                // Only the first virtual device is searched, and a missing object gives null.
                Object obj = amp.VirtualDevices[0].Objects[fb.uval];
                if (obj == null)
                    return null;
                sv = obj.StateVariables[svData.SVID];
            }
            return sv;
        }

        private static StateVariable FindStateVariableByName(Node amp, string name)
        {
            // A linear scan in ID order returns the first name match; with no match it asserts and
            // returns null.
            foreach (StateVariable sv in amp.NodeManager.StateVariables.IDOrderedCollection)
            {
                if (sv.Name == name)
                    return sv;
            }
            TelnetLog.Assert(false);
            return null;
        }
    }
}
