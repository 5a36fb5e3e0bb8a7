/*
 * Holds one fit-to-grid flag, raises FitToGridChanged on every assignment, and saves or restores
 * it as a FitToGrid XML attribute.
 */
using System.Xml;

using Foundation;
using Foundation.Interfaces;
using Utilities;


namespace Venue.Models
{
	public class FitToGridSettings : IFitToGridSettings
	{
        public event FitToGridChangedDelegate FitToGridChanged;
        private bool _fitToGrid;
        public bool FitToGrid
        {
            get { return _fitToGrid; }
            set
            {
                _fitToGrid = value;
                // Fires even when the value is unchanged, so reverting or reloading the same value
                // still notifies listeners.
                if (FitToGridChanged != null) FitToGridChanged(_fitToGrid);
            }
        }

        public void RevertToDefault()
        {
            FitToGrid = false;
        }

        public void ToXml(XmlTextWriter w)
		{
            w.WriteAttributeString("FitToGrid", FitToGrid.ToString());
		}
        public void FromXml(XmlTextReader r)
		{
            bool target;
            // A missing or unparsable attribute leaves the current value as it is and raises no
            // event.
            if (bool.TryParse(r.GetAttribute("FitToGrid"), out target))
            {
                FitToGrid = target;
            }
		}
	}
}
