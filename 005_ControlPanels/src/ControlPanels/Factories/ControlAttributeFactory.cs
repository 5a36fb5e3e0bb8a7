using Foundation.Interfaces;

namespace ControlPanels.Factories
{
    /// <summary>
    /// Creates a new, not yet filled in, toolbox entry description; its FromXml fills it in.
    /// </summary>
    public class ControlAttributeFactory : IControlAttributeFactory
    {
        public IControlAttributeInfo CreateControlAttribute()
        {
            return new ControlAttributeInfo();
        }
    }
}
