using PMComponents;
using System;
using System.Windows;
using System.Windows.Media;

namespace Foundation.Interfaces
{
	

    /// <summary>
    /// The view of one connector on the drawing surface, which must be disposed.
    /// </summary>
    public interface IConnectorViewModel : IVisible, INameable, IHaveDataModel<IWireDock>, ISelectable, IHiddenProperties, IDisposable
	{
        DockTypes DockType { get; }
        bool IsAudioConnector { get; }
        bool IsLogicConnector { get; }
        Brush Background { get; }
        Pen Secondary { get; }
		/// <summary>
		/// The size changes with the fit-to-grid setting.
		/// </summary>
		Size Size { get; }
		Point Location { get; set; }
		Size IndicatorSize { get; }
	    double SurfaceScale { get; set; }// used by composite wire dock
		/// <summary>
		/// Called when the owning object is deleted, so the view can let go of it.
		/// </summary>
		void WirableObjectDeleted();
        ConnectorTypes ConnectorType { get; }
	    GlyphRun GlyphRun { get; }// used to speed up drawing text. converts to glyphs before and caches.
	    /// <summary>
	    /// Builds the cached GlyphRun before drawing, so text is not laid out again on every
	    /// render.
	    /// </summary>
	    void PreCalculateTextForSignalNames();
	    void OnFitToGridChanged();// used to recalculate preferred size because the fit to grid setting can change the size of the pins.
	}
	
}
