/*
 * Caches window view models for venue elements under multi-part keys, plus one screen per VELROVEL
 * screen mode. Screens are created on first request through the two factories and shown, hidden or
 * closed through the window governor. Each created screen is subscribed with the reaper, so when
 * it is reaped, RemoveScreenFromCaches drops it from whichever cache holds it. When a venue
 * element is being removed, each cached screen whose key includes that element's key is reaped.
 * Dispose reaps the remaining keyed screens and unhooks the node event, relying on each reap to
 * empty the screen's cache entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.VELROVEL;
using Utilities;

namespace Controls
{
    public class WpfDeviceScreenManager : IWpfDeviceScreenManager, IDisposable
    {
        private readonly ISurfaceFactory _surfaceFactory;

        private readonly IGrimReaper _grimReaper;

        /// <summary>
        /// Looked up both by key and, in RemoveScreenFromCaches, by screen value to find that
        /// screen's key.
        /// </summary>
        private readonly MultiKeyDictionary<IVenueElementMultiKey, IWindowViewModel> _cachedScreens;
        /// <summary>
        /// Holds at most one screen per mode.
        /// </summary>
        private readonly Dictionary<ScreenMode, IWindowViewModel> _velrovelCachedScreens;

        private readonly INodeEvents _nodeEvents;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IAKG4ScreenFactory _velrovelScreenFactory;

        public WpfDeviceScreenManager(ISurfaceFactory surfaceFactory, IGrimReaper reaper, INodeEvents nodeEvents, IWindowGovernor windowManager, IAKG4ScreenFactory velrovelScreenFactory)
        {
            _surfaceFactory = surfaceFactory;
            _grimReaper = reaper;
            _nodeEvents = nodeEvents;
            _windowGovernor = windowManager;
            _velrovelScreenFactory = velrovelScreenFactory;

            _cachedScreens = new MultiKeyDictionary<IVenueElementMultiKey, IWindowViewModel>();
            _velrovelCachedScreens = new Dictionary<ScreenMode, IWindowViewModel>();

            _nodeEvents.ElementRemoving += ElementRemoving;

            _grimReaper.EnsureEventualDoom(this);
        }

        private void ElementRemoving(IVenueItem item)
        {
            // Wraps the removed item's key in a one-part multi key, so the partial match returns
            // each cached screen whose key contains that element key.
            var screensAssociatedWithRemovedKey = _cachedScreens.GetItemsByPartialKey(new MultiKey(new HashSet<object>() { ((IHaveKey<IVenueElementKey>)item).Key }));

            foreach (var screen in screensAssociatedWithRemovedKey)
            {
                // Each reap runs RemoveScreenFromCaches for that screen, so this check reaps only
                // screens still cached when their turn comes.
                if (_cachedScreens.ContainsValue(screen))
                {
                    _grimReaper.Reap(screen);
                }
            }
        }

        public IWindowViewModel FindOrCreateAndThenShowScreen(IVenueElementMultiKey key)
        {
            var screen = FindOrCreateScreen(key);
            if (screen != null)
            {
                _windowGovernor.Show(screen);
            }
            return screen;
        }

        public IWindowViewModel FindOrCreateScreen(IVenueElementMultiKey key)
        {
            IWindowViewModel screen = FindScreen(key);
            if (screen == null)
            {
                screen = CreateScreen(key);
                if (screen == null)
                {
                    // Logged in addition to CreateScreen's own failure log; null is still returned
                    // to the caller.
                    TelnetLog.Fail("Failed to create screen.");                
                }
            }
            return screen;
        }

        private IWindowViewModel CreateScreen(IVenueElementMultiKey key)
        {
            if (key == null)
            {
                TelnetLog.Fail("Cannot accept a null device key.");
                return null;
            }

            IWindowViewModel screen = null;
            // The key's type picks the factory method. A key of none of the three types yields
            // null and is not cached.
            if (key is IWireSurfaceScreenKey)
            {
                screen = _surfaceFactory.Create(key as IWireSurfaceScreenKey);
            }
            else if (key is IDeviceAndEnumKey)
            {
                screen = _surfaceFactory.CreateScreenAssociatedWithDevice(key as IDeviceAndEnumKey);
            }
            else if (key is IBuildingMultiKey)
            {
                screen = _surfaceFactory.CreateBuildingCanvas(key as IBuildingMultiKey);
            }

            if (screen == null)
            {
                TelnetLog.Fail("Could not create a surface based on the given key.");
                return null;
            }

            // The screen is cached only after a successful create, and it is tied to the reaper so
            // that reaping removes the entry again.
            _cachedScreens.Add(key, screen);
            _grimReaper.SubscribeForFuneralInvitation(screen, RemoveScreenFromCaches);
            return screen;
        }

        public IWindowViewModel FindScreen(IVenueElementMultiKey key)
        {
            if (_cachedScreens.ContainsKey(key))
            {
                return _cachedScreens[key];
            }
            return null;
        }
        
        public IWindowViewModel FindOrCreateThenShowVELROVELScreen(ScreenMode mode)
        {
            var screen = FindOrCreateVELROVELScreen(mode);
            if (screen != null)
            {
                // Every cached mode screen, the requested one included, is hidden first, so only
                // the requested mode is shown afterward.
                foreach (var velrovelScreen in _velrovelCachedScreens)
                {
                    _windowGovernor.Hide(velrovelScreen.Value);
                }
                _windowGovernor.Show(screen);
            }
            return screen;
        }

        public IWindowViewModel FindOrCreateVELROVELScreen(ScreenMode mode)
        {
            IWindowViewModel screen;
            if (_velrovelCachedScreens.ContainsKey(mode) == false)
            {
                // A null from the factory is returned without caching, so the next call tries to
                // create again.
                screen = _velrovelScreenFactory.CreateVELROVEL4Screen(mode);

                if (screen != null)
                {
                    _velrovelCachedScreens.Add(mode, screen);
                    _grimReaper.SubscribeForFuneralInvitation(screen, RemoveScreenFromCaches);
                }
            }
            else
            {
                screen = _velrovelCachedScreens[mode];
            }
            return screen;
        }

        /// <summary>
        /// Returns all screens that match part of the key. Will return an empty list if nothing is found, but never null.
        /// </summary>
        /// <param name="key">The partial key to look for in the cache.</param>
        /// <returns>List of screens that match the partial key.</returns>
        public List<IWindowViewModel> FindAllScreensMatchingPartialKey(IMultiKey key)
        {
            return _cachedScreens.GetItemsByPartialKey(key);
        }
        
        public void HideScreen(IVenueElementMultiKey key)
        {
            IWindowViewModel screen = FindScreen(key);
            if (screen == null)
            {
                // A key with no cached screen is ignored; nothing is created here or in
                // CloseScreen.
                return;
            }
            _windowGovernor.Hide(screen);
        }

        public void CloseScreen(IVenueElementMultiKey key)
        {
            IWindowViewModel screen = FindScreen(key);
            if (screen == null)
            {
                return;
            }
            _windowGovernor.Close(screen);
        }

        /// <summary>
        /// Called by the reaper for each screen subscribed in CreateScreen or
        /// FindOrCreateVELROVELScreen.
        /// </summary>
        public void RemoveScreenFromCaches(object doomedObject)
        {
            
            var doomedScreen = doomedObject as IWindowViewModel;

            if (doomedScreen != null)
            {
                // The keyed cache is searched first. A screen found in neither cache is only
                // logged.
                if (_cachedScreens.ContainsValue(doomedScreen))
                {
                    var deviceKey = _cachedScreens[doomedScreen];
                    _cachedScreens.Remove(deviceKey);
                }
                else if (_velrovelCachedScreens.ContainsValue(doomedScreen))
                {
                    // Finds the mode by comparing screen references, then removes that mode's
                    // entry.
                    var screenMode = _velrovelCachedScreens.First(x => x.Value == doomedScreen).Key;
                    _velrovelCachedScreens.Remove(screenMode);
                }
                else
                {
                    TelnetLog.Fail("Screen " + doomedScreen + " was never added to WpfDeviceScreenManager, so it cannot be removed.");
                }
            }
            else
            {
                TelnetLog.Fail("Received a funeral invitation for an unexpected object type.");
            }
        }
        public void Dispose()
        {
            // The loop expects each reap to remove the first screen through
            // RemoveScreenFromCaches. The counter stops it after one million passes if a screen
            // stays cached.
            int safetyCounter = 1000000;
            while (_cachedScreens.Count != 0 && (safetyCounter > 0))
            {
                _grimReaper.Reap(_cachedScreens.First().Value);
                safetyCounter--;
            }

            TelnetLog.Assert(safetyCounter != 0, "Failed to reap all the screens.");
            TelnetLog.Assert(_cachedScreens.Count == 0, "Failed to clear the whole cache.");

            _nodeEvents.ElementRemoving -= ElementRemoving;
        }

        public void CloseAllVELROVELScreens()
        {
            // The cache shrinks only if closing a screen leads to its reaping and removal through
            // RemoveScreenFromCaches. Otherwise the counter bounds the loop.
            int safetyCounter = 1000000;
            while (_velrovelCachedScreens.Count != 0 && (safetyCounter > 0))
            {
                _windowGovernor.Close(_velrovelCachedScreens.First().Value);
                safetyCounter--;
            }

            TelnetLog.Assert(safetyCounter != 0, "Failed to reap all the screens.");
            TelnetLog.Assert(_velrovelCachedScreens.Count == 0, "Failed to clear the whole cache.");
        }
    }
}
