/*
 * Holds the general venue option FitToGrid and raises FitToGridChanged whenever it is assigned. It
 * writes and reads the option as an attribute on whatever XML element the caller has open. Clone
 * and Declone copy the value through the same setter, so those copies also raise the event.
 */
using System;
using Foundation;
using System.Xml;
using Foundation.Interfaces;

namespace Venue.Models
{
    public class GeneralVenueOptions : Foundation.Interfaces.IGeneralVenueOptions
    {
        bool _fitToGrid;

        public bool FitToGrid
        {
            get
            {
                return _fitToGrid;
            }
            // Raises the event on every assignment, even when the value does not change, so
            // RevertToDefault, FromXml and Copy all notify listeners.
            set
            {
                _fitToGrid = value;
                if (FitToGridChanged != null)
                {
                    FitToGridChanged(_fitToGrid);
                }
            }
        }

        public event FitToGridChangedDelegate FitToGridChanged;

        public void RevertToDefault()
        {
            this.FitToGrid = false;
        }

        /// <summary>
        /// Writes only an attribute and opens no element, so the caller must already have started
        /// the element this option belongs to.
        /// </summary>
        public void ToXml(XmlTextWriter w)
        {
            w.WriteAttributeString("FitToGrid", this.FitToGrid.ToString());
        }

        public void FromXml(XmlTextReader r)
        {
            bool fitToGrid;
            // The value is assigned only when the attribute parses, so a missing attribute keeps
            // the current setting and raises no event.
            if (Boolean.TryParse(r.GetAttribute("FitToGrid"), out fitToGrid))
            {
                this.FitToGrid = fitToGrid;
            }
        }

        public object Clone()
        {
            GeneralVenueOptions generalVenueOptions = new GeneralVenueOptions();
            generalVenueOptions.Copy(this);
            return generalVenueOptions;
        }

        /// <summary>
        /// An object that does not implement IGeneralVenueOptions is ignored.
        /// </summary>
        public void Declone(object clonedObject)
        {
            IGeneralVenueOptions generalVenueOptions = clonedObject as IGeneralVenueOptions;

            if (generalVenueOptions != null)
            {
                Copy(generalVenueOptions);
            }
        }

        private void Copy(IGeneralVenueOptions generalVenueOptions)
        {
            this.FitToGrid = generalVenueOptions.FitToGrid;
        }
    }
}
