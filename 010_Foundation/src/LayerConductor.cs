using System;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Foundation
{
    /// <summary>
    /// Keeps one layer of the venue (root, building, room) active at a time.
    /// </summary>
    public class LayerConductor : Conductor<ILayer>.Collection.OneActive, ILayerConductor
    {
        public bool IsSwitchingLayer { get; private set; }

        /// <summary>
        /// Activates the layer while the returned object lives; disposing it activates the layer
        /// that was active before and ends the switch.
        /// </summary>
        public IDisposable SwitchTo(ILayer layer)
        {
            var previous = ActiveItem;
            var wasSwitching = IsSwitchingLayer;
            IsSwitchingLayer = true;
            if (layer != null)
                ActivateItem(layer);
            return new SwitchBack(() =>
            {
                if (previous != null)
                    ActivateItem(previous);
                IsSwitchingLayer = wasSwitching;
            });
        }

        private class SwitchBack : IDisposable
        {
            private Action _back;

            public SwitchBack(Action back)
            {
                _back = back;
            }

            public void Dispose()
            {
                var back = _back;
                _back = null;
                if (back != null)
                    back();
            }
        }
    }
}
