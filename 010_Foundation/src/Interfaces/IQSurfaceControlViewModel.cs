
/*
 * Surface view model that wraps an IQViewModel, can be resized, handles mode changes and can have
 * its selectability switched.
 */
namespace Foundation.Interfaces
{
   public interface IQSurfaceControlViewModel :
      ISimpleObject,
      IHandleModeChanged<IModeChangedMessage>,
      IResizableObject,
      IHaveDataModel<IResizableModel>
	{
      void SetSelectability(bool isSelectable);

      IQViewModel WrappedQViewModel { get; set; }
	}
}
