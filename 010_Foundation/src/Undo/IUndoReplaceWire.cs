using Utilities;

namespace Foundation.Undo
{
	/// <summary>
	/// Defines the <see cref="IUndoReplaceWire" />
	/// </summary>
	public interface IUndoReplaceWire : ICommand, ILoadContrioServer
	{
		#region Methods
		/// <summary>
		/// The SetCurrentState
		/// </summary>
		void SetCurrentState();
		#endregion Methods
	}
}
