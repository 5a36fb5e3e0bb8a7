/*
 * Resizable surface model that wraps another IQModel through WrappedModel.
 */
namespace Foundation.Interfaces
{
   public interface IQSurfaceControlModel :
      IResizableModel,
	  IHaveAssociatedSurface
	{
      IQModel WrappedModel { get; set; }
	}
}
