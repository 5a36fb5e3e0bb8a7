namespace TELTANEX.VALRIBEX.Controls
{
    using System.Windows.Forms;

    /// <summary>
    /// The panel designer's undo service, which designers and editors get from the designer host
    /// to record the property changes they make to a control.
    /// </summary>
    public interface IUndoControl
    {
        void ChangeUndoProcessingFlag(bool on);
        void CreatePropertyChangedAction(Control ctrl, string propertyName, object oldValue, object newValue);
        void CreatePropertiesChangedAction(Control ctrl, PropertyChangedItem[] items);
    }
}
