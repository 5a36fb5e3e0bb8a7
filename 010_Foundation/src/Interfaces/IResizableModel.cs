using System.Windows.Media;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
	/// <summary>
	/// Describes a model for an object that can be resized.
	/// *** Note ***
	/// Do not put size logic that deals with the current size and the minimum size of a controlmodel. 
	/// This should be implemented in the corresponding ViewModel.
	/// </summary>
	public interface IResizableModel : IVenueItem, IHaveAssociatedSurface
	{
		/// <summary>
		/// Kind of simple object this model represents.
		/// </summary>
		SimpleObjects Type { get; }
		/// <summary>
		/// Size of the grid that the item snaps to.
		/// </summary>
		int GridSize { get; }

		int ItemWidth { get; set; }

		int ItemHeight { get; set; }

		Brush Background { get; set; }
      /// <summary>
      /// A locked item cannot be changed by the user.
      /// </summary>
      bool IsLocked { get; set; }

      /// <summary>
      /// Scale the object to fit the grid.
      /// </summary>
      /// <param name="gridSize"></param>
      void ScaleToGridSize(int gridSize);

      XElement ToXml();
	}
}
