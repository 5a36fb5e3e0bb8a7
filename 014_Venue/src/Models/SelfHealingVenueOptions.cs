/*
 * Holds one self-healing on/off flag, which RevertToDefault sets to off, and saves or loads it as
 * a single attribute on one XML element. Clone copies the flag into a new instance, and Declone
 * copies a clone's flag back into this one.
 */
using System.Xml;
using Foundation.Interfaces;

namespace Venue.Models
{
    public class SelfHealingVenueOptions : ISelfHealingVenueOptions
    {
        #region Statics

        private const string SELF_HEALING_SETTINGS = "SelfHealingSettings";
        private const string ENABLE_SELF_HEALING = "EnableSelfHealing";
        #endregion


        #region Private Variables

        private bool _enableSelfHealing;

        #endregion
        
        #region Methods

        public void RevertToDefault()
        {
            EnableSelfHealing = false;
        }


        public void ToXml(XmlTextWriter w)
        {

            w.WriteStartElement(SELF_HEALING_SETTINGS);
            w.WriteAttributeString(ENABLE_SELF_HEALING, EnableSelfHealing.ToString());
            w.WriteEndElement();

        }

        public void FromXml(XmlTextReader r)
        {
            // Advances at most one node, so the element must be the current or the next node, or
            // nothing is read.
            if (r.Name != SELF_HEALING_SETTINGS)
                r.Read();

            if (r.Name == SELF_HEALING_SETTINGS)
            {
                // If the attribute is missing or not parsable, TryParse stores false and the flag
                // becomes off.
                bool.TryParse(r.GetAttribute(ENABLE_SELF_HEALING), out _enableSelfHealing);
            }
        }

        public object Clone()
        {
            var t = new SelfHealingVenueOptions();
            t.Copy(this);
            return t;
        }

        public void Declone(object clonedObject)
        {
            // Objects that don't implement the interface are ignored and leave this instance
            // unchanged.
            if (clonedObject is ISelfHealingVenueOptions other)
            {
                Copy(other);
            }
        }

        public bool EnableSelfHealing
        {
            get => _enableSelfHealing;
            set => _enableSelfHealing = value;
        }

        private void Copy(ISelfHealingVenueOptions selfHealingSettings)
        {
            EnableSelfHealing = selfHealingSettings.EnableSelfHealing;
        }

        #endregion


    }
}
