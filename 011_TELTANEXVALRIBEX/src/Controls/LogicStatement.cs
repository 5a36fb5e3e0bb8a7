/*
 * Holds one logic rule's settings and run state, and saves it to and loads it from the venue
 * file's XML. Fields() lists the saved settings in one place, ToXML writes them as child elements,
 * and FromXML reads them back by element name. A setting added to the class must therefore go into
 * both Fields() and the FromXML switch to survive a save and load. The run flags Ready, Active and
 * Fired and BogusControl are never written, so after loading they keep whatever the instance
 * holds, which for a new instance are the constructor's values.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// One logic rule: when every listed state variable meets the condition against the threshold,
    /// the activation actions run (preset, sound, log entry); when it stops holding, the
    /// deactivation actions run. Saved in the venue file as a LogicStatementObject element.
    /// </summary>
    public class LogicStatement
    {
        /// <summary>
        /// In the order of the rule wizard's condition list.
        /// </summary>
        public enum PresetCondition
        {
            /// <summary>
            /// Conditions are saved by member name, so the saved value does not depend on member
            /// order, but renaming a member makes Enum.Parse throw on files saved with the old
            /// name.
            /// </summary>
            GREATER_THAN,
            LESS_THAN,
            EQUAL_TO,
            NOT_EQUAL_TO,
            GREATER_THAN_OR_EQUAL_TO,
            LESS_THAN_OR_EQUAL_TO,
        }

        public enum MomentaryStates
        {
            None,
            Store,
            Recall,
        }

        /// <summary>
        /// A new rule starts enabled, ready and active with an empty item list; its other strings
        /// stay null, so they are left out of the saved XML.
        /// </summary>
        public LogicStatement()
        {
            Name = string.Empty;
            StateVariableItems = new List<StateVariableItem>();
            IsEnabled = true;
            Ready = true;
            Active = true;
        }

        /// <summary>
        /// The item list is a new list holding the same item objects, and SoundItem is shared with
        /// the original. BogusControl is not copied, so the copy watches nothing until one is
        /// assigned.
        /// </summary>
        public LogicStatement(LogicStatement other)
        {
            Name = other.Name;
            Text = other.Text;
            StateVariableItems = other.StateVariableItems == null ? null : new List<StateVariableItem>(other.StateVariableItems);
            Condition = other.Condition;
            Threshold = other.Threshold;
            IsEnabled = other.IsEnabled;
            Ready = other.Ready;
            Active = other.Active;
            Fired = other.Fired;
            IsSingleShot = other.IsSingleShot;
            MomentaryPresetEnabled = other.MomentaryPresetEnabled;
            ActivationEvent = other.ActivationEvent;
            ActivationQualifier = other.ActivationQualifier;
            ActivationAction = other.ActivationAction;
            ActivationPlayAudio = other.ActivationPlayAudio;
            ActivationAudioFile = other.ActivationAudioFile;
            SoundItem = other.SoundItem;
            ActivationLogPriority = other.ActivationLogPriority;
            ActivationLogType = other.ActivationLogType;
            ActivationLogMessage = other.ActivationLogMessage;
            DeactivationEvent = other.DeactivationEvent;
            DeactivationQualifier = other.DeactivationQualifier;
            DeactivationAction = other.DeactivationAction;
            DeactivationPlayAudio = other.DeactivationPlayAudio;
            DeactivationLogPriority = other.DeactivationLogPriority;
            DeactivationLogType = other.DeactivationLogType;
            DeactivationLogMessage = other.DeactivationLogMessage;
        }

        public string Name { get; set; }

        /// <summary>
        /// The rule as the wizard's summary describes it, in plain text.
        /// </summary>
        public string Text { get; set; }
        public List<StateVariableItem> StateVariableItems { get; set; }
        public PresetCondition Condition { get; set; }
        /// <summary>
        /// Saved with the round-trip "R" format in the invariant culture, so the value reads back
        /// exactly, whatever the machine's locale.
        /// </summary>
        public double Threshold { get; set; }

        public bool IsEnabled { get; set; }
        /// <summary>
        /// False while a device the rule watches is missing from the venue.
        /// </summary>
        public bool Ready { get; set; }
        /// <summary>
        /// False from activation until the deactivation has run.
        /// </summary>
        public bool Active { get; set; }
        public bool Fired { get; set; }
        public bool IsSingleShot { get; set; }
        public bool MomentaryPresetEnabled { get; set; }

        /// <summary>
        /// Watches the rule's state variables while the rule engine holds the rule.
        /// </summary>
        public TeltaNexSVControl BogusControl { get; set; }

        public string ActivationEvent { get; set; }
        public string ActivationQualifier { get; set; }
        public string ActivationAction { get; set; }
        public bool ActivationPlayAudio { get; set; }
        public string ActivationAudioFile { get; set; }
        public SoundItem SoundItem { get; set; }
        public string ActivationLogPriority { get; set; }
        public string ActivationLogType { get; set; }
        public string ActivationLogMessage { get; set; }

        public string DeactivationEvent { get; set; }
        public string DeactivationQualifier { get; set; }
        public string DeactivationAction { get; set; }
        public bool DeactivationPlayAudio { get; set; }
        public string DeactivationLogPriority { get; set; }
        public string DeactivationLogType { get; set; }
        public string DeactivationLogMessage { get; set; }

        /// <summary>
        /// The saved settings in write order. Only the audio file name is saved; FromXML rebuilds
        /// SoundItem from it.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> Fields()
        {
            yield return Field("Name", Name);
            yield return Field("Text", Text);
            yield return Field("Condition", Condition.ToString());
            yield return Field("Threshold", Threshold.ToString("R", CultureInfo.InvariantCulture));
            yield return Field("IsEnabled", XmlConvert.ToString(IsEnabled));
            yield return Field("IsSingleShot", XmlConvert.ToString(IsSingleShot));
            yield return Field("MomentaryPresetEnabled", XmlConvert.ToString(MomentaryPresetEnabled));
            yield return Field("ActivationEvent", ActivationEvent);
            yield return Field("ActivationQualifier", ActivationQualifier);
            yield return Field("ActivationAction", ActivationAction);
            yield return Field("ActivationPlayAudio", XmlConvert.ToString(ActivationPlayAudio));
            yield return Field("ActivationAudioFile", ActivationAudioFile);
            yield return Field("ActivationLogPriority", ActivationLogPriority);
            yield return Field("ActivationLogType", ActivationLogType);
            yield return Field("ActivationLogMessage", ActivationLogMessage);
            yield return Field("DeactivationEvent", DeactivationEvent);
            yield return Field("DeactivationQualifier", DeactivationQualifier);
            yield return Field("DeactivationAction", DeactivationAction);
            yield return Field("DeactivationPlayAudio", XmlConvert.ToString(DeactivationPlayAudio));
            yield return Field("DeactivationLogPriority", DeactivationLogPriority);
            yield return Field("DeactivationLogType", DeactivationLogType);
            yield return Field("DeactivationLogMessage", DeactivationLogMessage);
        }

        private static KeyValuePair<string, string> Field(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        /// <summary>
        /// Writes the LogicStatementObject element; the state variable items go with it when
        /// withItems is set.
        /// </summary>
        public void ToXML(XmlTextWriter w, bool withItems)
        {
            w.WriteStartElement("LogicStatementObject");
            foreach (var field in Fields())
            {
                // Null settings write no element; on load, those properties keep the values they
                // already had.
                if (field.Value != null)
                    w.WriteElementString(field.Key, field.Value);
            }
            // Without withItems, the rule is saved without its watched variables.
            if (withItems && StateVariableItems != null)
            {
                w.WriteStartElement("StateVariableItems");
                foreach (StateVariableItem svi in StateVariableItems)
                    svi.ToXml(w);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        /// <summary>
        /// Reads the children of a LogicStatementObject element whose start the caller has read,
        /// up to its end element; unknown children are skipped.
        /// </summary>
        public void FromXML(XmlTextReader r, bool withItems)
        {
            // The loop runs while the reader sits on a child element and stops at the first other
            // node, normally the parent's end element, which is left for the caller to read.
            while (r.NodeType == XmlNodeType.Element)
            {
                string name = r.Name;
                if (name == "StateVariableItems")
                {
                    // ReadFrom consumes the whole StateVariableItems subtree and leaves the reader
                    // past it, so the loop goes straight on to the next child.
                    var items = (XElement)XNode.ReadFrom(r);
                    // When withItems is false, the items are read and dropped, and the current
                    // list is kept.
                    if (withItems)
                        StateVariableItems = items.Elements("StateVariableItem").Select(StateVariableItem.FromXml).ToList();
                    continue;
                }
                // Reads the text and moves past the end element; children not named in the switch
                // are consumed this way and ignored.
                string value = r.ReadElementContentAsString();
                switch (name)
                {
                    case "Name": Name = value; break;
                    case "Text": Text = value; break;
                    // An unknown condition name, or a malformed number or boolean below, throws
                    // out of FromXML, leaving the fields read so far already set.
                    case "Condition": Condition = (PresetCondition)System.Enum.Parse(typeof(PresetCondition), value); break;
                    case "Threshold": Threshold = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "IsEnabled": IsEnabled = XmlConvert.ToBoolean(value); break;
                    case "IsSingleShot": IsSingleShot = XmlConvert.ToBoolean(value); break;
                    case "MomentaryPresetEnabled": MomentaryPresetEnabled = XmlConvert.ToBoolean(value); break;
                    case "ActivationEvent": ActivationEvent = value; break;
                    case "ActivationQualifier": ActivationQualifier = value; break;
                    case "ActivationAction": ActivationAction = value; break;
                    case "ActivationPlayAudio": ActivationPlayAudio = XmlConvert.ToBoolean(value); break;
                    case "ActivationAudioFile": ActivationAudioFile = value; break;
                    case "ActivationLogPriority": ActivationLogPriority = value; break;
                    case "ActivationLogType": ActivationLogType = value; break;
                    case "ActivationLogMessage": ActivationLogMessage = value; break;
                    case "DeactivationEvent": DeactivationEvent = value; break;
                    case "DeactivationQualifier": DeactivationQualifier = value; break;
                    case "DeactivationAction": DeactivationAction = value; break;
                    case "DeactivationPlayAudio": DeactivationPlayAudio = XmlConvert.ToBoolean(value); break;
                    case "DeactivationLogPriority": DeactivationLogPriority = value; break;
                    case "DeactivationLogType": DeactivationLogType = value; break;
                    case "DeactivationLogMessage": DeactivationLogMessage = value; break;
                }
            }
            // The sound is looked up only after all fields are read, so element order does not
            // matter; an empty or missing file name leaves SoundItem as it was.
            if (!string.IsNullOrEmpty(ActivationAudioFile))
                SoundItem = SoundLibrarian.Instance.LookupResource(ActivationAudioFile, ResType.FILE);
        }
    }
}
