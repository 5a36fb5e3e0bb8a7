namespace Foundation.Interfaces
{
    /// <summary>
    /// Represents an object factory for views.
    /// </summary>
    public interface IWiringViewModelFactory
    {
        /// <summary>
        /// Makes a wiring-viewmodel from a wayPoint model.
        /// </summary>
        /// <param name="model">Underlying model.</param>
        /// <param name="parent">Viewmodel's parent.</param>
        /// <returns>The viewmodel.</returns>
        IWayPointViewModel Create(
            IWayPoint model,
            IWireViewModel parent
            );

        /// <summary>
        /// Makes a wiring-viewmodel from a segment model.
        /// </summary>
        /// <param name="model">Underlying model.</param>
        /// <param name="parent">Viewmodel's parent.</param>
        /// <returns>The viewmodel.</returns>
        IWireSegmentViewModel Create(
            IWireSegment model,
            IWireViewModel parent
            );

        /// <summary>
        /// Makes a connector-viewmodel from a wire-dock model.
        /// </summary>
        /// <param name="model">Underlying model.</param>
        /// <param name="type">Surface-type where it will display.</param>
        /// <param name="surfaceScale">Zoom-level of the surface.</param>
        /// <param name="surfaceKey">Surface key where it will display.</param>
        /// <param name="parent">Viewmodel's parent.</param>
        /// <returns>The viewmodel.</returns>
        IConnectorViewModel Create(
            IWireDock model,
            WireSurfaceType type,
            double surfaceScale,
            IWireSurfaceScreenKey surfaceKey,
            IWirableViewModel parent
            );

        /// <summary>
        /// Makes a wire viewmodel.
        /// </summary>
        /// <param name="wire">The model.</param>
        /// <param name="parentKey">The parent.</param>
        /// <param name="grid">Zoom-level of the surface.</param>
        /// <returns>The viewmodel.</returns>
        IWireViewModel Create(
            IWireModel wire,
            IWireSurfaceScreenKey parentKey,
            IGridInfo grid
            );

        /// <summary>
        /// Makes  a generic wiring viewmodel from a wirable-object.
        /// </summary>
        /// <param name="factory">IWiringFactory.</param>
        /// <param name="grid">Zoom-level of the surface.</param>
        /// <param name="model">Underlying model.</param>
        /// <param name="parentKey">The parent.</param>
        /// <returns>The viewmodel.</returns>
        IWirableViewModel Create(
            IWiringFactory factory,
            IGridInfo grid,
            IWirableModel model,
            IWireSurfaceScreenKey parentKey
            );

        /// <summary>
        /// Releases a wire piece, which will be sitting in memory unused.
        /// </summary>
        /// <param name="wirePiece">Wirepiece to release.</param>
        void Release(IWirePieceViewModel wirePiece);

        /// <summary>
        /// Releases a wire segment, which will be sitting in memory unused.
        /// </summary>
        /// <param name="wireSegment">Wire segment to release.</param>
        void Release(IConnectorViewModel wireSegment);

        /// <summary>
        /// Releases a wiring object, which will be sitting in memory unused.
        /// </summary>
        /// <param name="element">Wiring object to release.</param>
        void Release(ISurfaceObject element);
    }
}
