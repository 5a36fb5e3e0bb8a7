namespace TELTANEX.VALRIBEX.Controls.Views
{
    public partial class ParameterAddressEditorView
    {
    }
}
