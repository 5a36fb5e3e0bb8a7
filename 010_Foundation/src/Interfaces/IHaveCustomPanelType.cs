
/*
 * Gets and sets the CustomPanelTypes value classifying a panel.
 */
namespace Foundation.Interfaces
{
    public interface IHaveCustomPanelType
    {
        CustomPanelTypes PanelType { get; set; }
    }
}
