using System.Windows;

namespace Foundation.Interfaces
{
   /// <summary>
   /// Describes an object that can be moved, and included in things like groups.
   /// </summary>
   public interface IResizableObject : 
      ISurfaceObject,
      IMovable,
      IParentSelectable
	{
      /// <summary>
      /// Called to indicate the start of a resize operation.
      /// </summary>
      void ResizeStarted();

		/// <summary>
		/// Called to indicate the completion of a resize operation so the object can record state.
		/// Used to restore state back after (e.g. nudge).
		/// </summary>
		/// <param name="initialSize">The size before the resize operation.</param>
		/// <param name="initialLocation">The location before the resize operation.</param>
		void ResizeComplete(Size initialSize, Point initialLocation);

      /// <summary>
      /// Current size; it cannot go below MinimumHeight and MinimumWidth.
      /// </summary>
      double Height { get; set; }
      double Width { get; set; }

      /// <summary>
      /// The object's place and size on the surface.
      /// </summary>
      Rect RectangleBounds { get; }

		/// <summary>
		/// Defines the minimum height to which an object can shrink through the user interface.
		/// </summary>
		double MinimumHeight { get; }

		/// <summary>
		/// Defines the minimum width to which an object can shrink through the user interface.
		/// </summary>
		double MinimumWidth { get; }

	  /// <summary>
	  /// Defines the stroke thickness of the selection highlight outline.
	  /// </summary>
      double SelectionStrokeThickness { get; }
      /// <summary>
      /// Whether the user may resize this object at all.
      /// </summary>
      bool CanResize { get; }
   }
}
