/*
 * Maps each settings page type to its view model, taken from the Caliburn.Micro IoC container.
 * Whether a call gets a new or a shared instance depends on how each type is registered there.
 */
using System;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using PMShell.Options;

namespace PMShell
{
    public class PMPreferencesSettingsFactory : IPreferencesSettingsFactory
    {
        public IOptionsPage CreateSettings(SettingsType type)
        {
            switch (type)
            {
                case SettingsType.General:
                        return IoC.Get<GeneralSettingsViewModel>();
                case SettingsType.Window:
                    return IoC.Get<WindowSettingsViewModel>();
                case SettingsType.Network:
                    return IoC.Get<NetworkSettingsViewModel>();
                case SettingsType.NetworkConnectivity:
                    return IoC.Get<NetworkConnectivityViewModel>();
                case SettingsType.Log:
                    return IoC.Get<EventLogSettingsViewModel>();
                case SettingsType.LogMessaging:
                    return IoC.Get<EventLogMessagingViewModel>();
                // Any SettingsType without a case here throws NotImplementedException, so each new
                // settings page needs its own case.
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
