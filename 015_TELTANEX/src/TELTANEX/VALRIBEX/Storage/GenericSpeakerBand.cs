/*
 * Keeps one speaker band's preset selections per amplifier model and converts them to and from
 * XML. Each amplifier model name maps to a SpeakerPresetData entry, and UpdateActivePreset chooses
 * which entry CurrentPreset refers to. The browse command then edits that entry in place, after
 * checking the chosen file's first Preset element against the model. ToXml writes the name, the
 * type and every entry with its recorded SV values. FromXml rebuilds the fields from that layout
 * without raising change notifications. DefaultChannels is derived from the current entry's model,
 * so each step that changes the model raises a change for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Linq;

using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class GenericSpeakerBand : NotificationBase, IGenericSpeakerBand, ILinqXml
    {
        public const string ITECH_HD_MODEL_NAME = "I-Tech HD Series";
        public const string ITECH_FOUR_CHANNEL_MODEL_NAME = "I-Tech 4x3500HD";

        private string _name;
        private BandpassChannelTypes _type;
        /// <summary>
        /// PresetFiles and PresetDataDictionary both return this same instance, so edits made
        /// through them act on the band itself; FromXml swaps in a new instance, and references
        /// obtained earlier stop tracking the band.
        /// </summary>
        private Dictionary<string, ISpeakerPresetData> _presetFiles;
        private ISpeakerPresetData _currentPreset;

        #region IGenericSpeakerBand Members

        public GenericSpeakerBand(string name)
        {
            _name = name;

            _type = BandpassChannelTypes.Full;

            _presetFiles = new Dictionary<string, ISpeakerPresetData>();

            // This starting entry is not stored in _presetFiles, so OnBrowseForFile finds no model
            // for it until UpdateActivePreset points CurrentPreset at a stored entry.
            _currentPreset = new SpeakerPresetData();
        }

        public Dictionary<string, ISpeakerPresetData> PresetFiles
        {
            get { return _presetFiles; }
        }

        public string Name
        {
            get { return _name; }
        }

        public BandpassChannelTypes Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                this.OnPropertyChanged(o => o.Type);
            }
        }

        #endregion

        public ISpeakerPresetData CurrentPreset
        {
            get { return _currentPreset; }
        }

        public bool HasValidPresetData
        {
            // A fresh entry starts on channel 1 with an empty path, so this stays false until a
            // file has been accepted.
            get { return _currentPreset.Channel != 0 && (!String.IsNullOrEmpty(_currentPreset.File)); }
        }

        public IList<int> DefaultChannels
        {
            get
            {
                // Built anew on each read: no model gives [1], the four-channel constant gives [1,
                // 2, 3, 4] and any other model gives [1, 2].
                if (String.IsNullOrEmpty(_currentPreset.PresetModel))
                    return new List<int>{1};
                if (_currentPreset.PresetModel.Equals(ITECH_FOUR_CHANNEL_MODEL_NAME))
                    return new List<int>{1, 2, 3, 4};
                return  new List<int>{1, 2};
            }
        }

        public System.Windows.Input.ICommand BrowseForFileCommand
        {
            get
            {

                return new RelayCommand(o => OnBrowseForFile());
            }
        }

        private void OnBrowseForFile()
        {
            // Finds the model by comparing each stored entry with the current one by reference;
            // with no match ampModel is null, the HD filter is offered and ValidPresetFile then
            // rejects any file.
            var ampModel = _presetFiles.Where(pair => pair.Value == _currentPreset).
                                        Select(pair => pair.Key).
                                        FirstOrDefault();
            TelnetLog.Assert(ampModel != null);

            // The dialog lists only files ending in ".<model name>.preset" for the resolved model.
            string filter = ampModel == ITECH_FOUR_CHANNEL_MODEL_NAME ? "Presets|*." + ITECH_FOUR_CHANNEL_MODEL_NAME + ".preset" : "Presets|*." + ITECH_HD_MODEL_NAME + ".preset";
            var fileChooser = new OpenFileDialog { Filter = filter, Title = "Select a Preset File" };

            if (fileChooser.ShowDialog() == DialogResult.OK)
            {
                if (ValidPresetFile(fileChooser.FileName, ampModel))
                {
                    _currentPreset.File = fileChooser.FileName;
                    _currentPreset.PresetModel = ampModel;
                    this.OnPropertyChanged(o => o.DefaultChannels);
                }
                else
                {
                    // A rejected file clears both path and model, so HasValidPresetData becomes
                    // false and DefaultChannels falls back to [1].
                    _currentPreset.File = "";
                    _currentPreset.PresetModel = String.Empty;
                    this.OnPropertyChanged(o => o.DefaultChannels);
                    WPFMessageBox.Show("Invalid Preset File");
                }
            }
        }

        private bool ValidPresetFile(string filename, string model)
        {
            // Reads up to the first element named Preset and accepts the file only for ClassID 140
            // with the four-channel model or ClassID 76 with the HD model; no such element,
            // another ClassID, another model or a read or conversion error all give false.
            using (XmlTextReader tr = new XmlTextReader(filename))
            {
                // A null resolver stops the reader from fetching external DTDs or entities named
                // in the file.
                tr.XmlResolver = null;
                try
                {
                    while (tr.Read())
                    {
                        if (tr.Name == "Preset")
                        {
                            // A missing ClassID converts to 0 and fails both checks; non-numeric
                            // or out-of-range text throws and lands in the catch.
                            ushort classId = Convert.ToUInt16(tr.GetAttribute("ClassID"));
                            if (model == ITECH_FOUR_CHANNEL_MODEL_NAME && classId == 140)
                                return true;
                            if (model == ITECH_HD_MODEL_NAME && classId == 76)
                                return true;
                            break;
                        }
                    }
                    tr.Close();
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        public void AddAmplifier(string ampModel)
        {
            // Dictionary.Add throws if the model is already present.
            _presetFiles.Add(ampModel, new SpeakerPresetData());
        }

        public void RemoveAmplifier(string ampModel)
        {
            _presetFiles.Remove(ampModel);
        }

        public void UpdateActivePreset(string ampModel)
        {
            // Throws KeyNotFoundException for a model never added.
            _currentPreset = _presetFiles[ampModel];
            this.OnPropertyChanged(o => o.CurrentPreset);
            this.OnPropertyChanged(o => o.DefaultChannels);
        }

        public ISpeakerPresetData SpeakerPresetData(string ampModel)
        {
            // The spaced spelling is accepted as an alias for the four-channel constant; unknown
            // models give null.
            if (ampModel == "I-Tech 4x3500 HD") 
                ampModel = ITECH_FOUR_CHANNEL_MODEL_NAME;
            if (_presetFiles.ContainsKey(ampModel))
                return _presetFiles[ampModel];
            return null;
        }

        public Dictionary<string, ISpeakerPresetData> PresetDataDictionary
        {
            get { return _presetFiles; }
        }

        public void ToXml(XmlTextWriter w)
        {
            var r = ToXml();
            r.WriteTo(w);
        }

        public XElement ToXml()
        {
            XElement r = new XElement("genericSpeakerBand");
            r.Add(new XAttribute("name", Name));
            r.Add(new XAttribute("type", Type.ToString()));
            foreach (var pair in _presetFiles)
            {
                XElement x = new XElement("speakerPresetData");
                x.Add(new XAttribute("amplifier", pair.Key));
                x.Add(new XAttribute("file", pair.Value.File));
                x.Add(new XAttribute("presetModel", pair.Value.PresetModel));
                x.Add(new XAttribute("channel", pair.Value.Channel));

                foreach (var presetValue in pair.Value.SVData)
                {
                    XElement s = new XElement("SV");
                    s.Add(new XAttribute("Obj", presetValue.ObjAddr));
                    s.Add(new XAttribute("SVID", presetValue.SVID));
                    s.Add(new XAttribute("Type", presetValue.DataType));
                    // Null characters are stripped because XML 1.0 text cannot contain them.
                    string valueString = presetValue.StringValue.Replace("\0", String.Empty);

                    s.Add(new XAttribute("Value", valueString));
                    x.Add(s);
                }

                r.Add(x);
            }

            return r;
        }

        public void FromXml(XElement r)
        {
            this._name = r.Attribute("name").Value;
            // A missing name or type attribute throws NullReferenceException, and Enum.Parse
            // throws for text that names no BandpassChannelTypes member.
            this._type = (BandpassChannelTypes)Enum.Parse(typeof(BandpassChannelTypes), r.Attribute("type").Value);
            // _currentPreset is not reassigned, so it keeps referring to an entry outside the new
            // map until UpdateActivePreset runs.
            this._presetFiles = new Dictionary<string, ISpeakerPresetData>();

            foreach (var x in r.Elements("speakerPresetData"))
            {
                SpeakerPresetData po = new SpeakerPresetData();

                XAttribute xafile = x.Attribute("file");
                if (xafile != null)
                {
                    po.File = xafile.Value;
                }

                XAttribute xaPresetModel = x.Attribute("presetModel");
                if (xaPresetModel != null)
                {
                    po.PresetModel = xaPresetModel.Value;
                }

                XAttribute xachannel = x.Attribute("channel");
                if (xachannel != null)
                {
                    // Without a channel attribute the entry keeps its default channel of 1.
                    po.Channel = Convert.ToInt32(xachannel.Value);
                }

                XAttribute xaAmplifier = x.Attribute("amplifier");
                if (xaAmplifier != null)
                {
                    string ampModelName = xaAmplifier.Value;
                    // An entry without an amplifier attribute is still parsed, SVs included, but
                    // is never stored; a repeated amplifier name makes Add throw. The SVs read
                    // below still reach the stored entry because po is the same object.
                    this._presetFiles.Add(
                        ampModelName,
                        po);
                }

                var allSVs = x.Elements("SV");
                foreach (var sv in allSVs)
                {
                    PresetSVData psv = new PresetSVData()
                    {
                        ObjAddr = Convert.ToUInt32(sv.Attribute("Obj").Value),
                        SVID = Convert.ToUInt16(sv.Attribute("SVID").Value),
                        DataType = Convert.ToInt32(sv.Attribute("Type").Value)
                    };

                    string valueString = sv.Attribute("Value").Value;
                    psv.StringValue = valueString.Replace("\0", String.Empty);

                    po.SVData.Add(psv);
                }
            }
        }
    }
}
