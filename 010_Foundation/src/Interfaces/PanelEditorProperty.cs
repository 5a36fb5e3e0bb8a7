namespace Foundation.Interfaces
{
    /// <summary>
    /// The panel assigned to an object, as shown in the property editor.
    /// </summary>
    public class PanelEditorProperty
    {
    }
}
