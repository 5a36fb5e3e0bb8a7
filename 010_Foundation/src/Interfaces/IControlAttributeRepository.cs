/*
 * Takes control attribute descriptions one at a time through AddControl, then a separate call
 * marks that adding is complete.
 */
namespace Foundation.Interfaces
{
    public interface IControlAttributeRepository
    {
        void AddControl(IControlAttributeInfo info);
        void ControlAddingComplete();
    }
}
