/*
 * Copies the injected display panel, the properties grid and the device panel preference into
 * static TeltaNexApplication settings when Start is called. Stop does nothing.
 */
using Utilities;

namespace PMShell
{
    using Foundation;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Application;

    class PMInitializeTeltaNexApp: IInitializeTeltanexApp
    {
        private IPanelPreferences _prefs;
        private readonly IDisplayPanel _displayPanel;
        private readonly IPropertiesGrid _propertiesGrid;

        public PMInitializeTeltaNexApp(IPanelPreferences prefs, IDisplayPanel displayPanel, IPropertiesGrid propertiesGrid)
        {
            _displayPanel = displayPanel;
            _propertiesGrid = propertiesGrid;
            GuardClause.Confirm(nameof(PMInitializeTeltaNexApp), prefs);

            _prefs = prefs;
        }

        public void Stop()
        {

        }

        public void Start()
        {
            TeltaNexApplication.DeviceFormDisplayMode = _prefs.DevicePanel_DefaultMode;
            // Control forms are always dockable, while device forms follow the stored preference.
            TeltaNexApplication.ControlFormDisplayMode = FormTypes.Dockable;
            TeltaNexApplication.IDisplayPanel = _displayPanel;
            TeltaNexApplication.PropertyGrid = _propertiesGrid;
        }
    }
}
