using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// The LED colours of a GPX device as one property-grid entry: it carries the device to its
    /// editor and shows the text the device view model gives it.
    /// </summary>
    public class GPXLEDEditorProperty
    {
        public GPXLEDEditorProperty(IBLUGPX device, string propertyName)
        {
            Device = device;
            PropertyName = propertyName;
        }

        public IBLUGPX Device { get; private set; }

        public string PropertyName { get; private set; }

        public string EditorDisplayName { get; set; }

        public override string ToString()
        {
            return EditorDisplayName ?? PropertyName;
        }
    }
}
