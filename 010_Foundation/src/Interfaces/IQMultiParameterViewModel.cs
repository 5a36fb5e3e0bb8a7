/*
 * View model whose IStateVariableItem bindings are added with Attach and removed with Detach.
 */
namespace Foundation.Interfaces
{
	public interface IQMultiParameterViewModel :
      IQViewModel,
      IObjectControl,
      ISVControl,
      IHProControl
	{
		void Attach(IStateVariableItem newSVI);
		void Detach(IStateVariableItem svi);
	}
}
