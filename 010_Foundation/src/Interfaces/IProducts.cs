using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
   /// <summary>
   /// The product explorer window model; it reacts to mode changes and session changes.
   /// </summary>
   public interface IProducts :
      IHandleModeChanged<IModeChangedMessage>,
      IHandle<ISessionChangedMessage>,
      IWindowViewModel
   {
		/// <summary>
		/// Fills the given collection with the product infos (models) this explorer knows about.
		/// </summary>
		void GetModels(ProductInfoCollection models);
		/// <summary>
		/// These are the items shown in the product explorer.
		/// </summary>
		IObservableCollection<ITreeViewItem> Items { get; }
	}
}
