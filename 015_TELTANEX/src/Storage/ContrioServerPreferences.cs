/*
 * Holds serializable preference flags plus a list of Ethernet selections, each exposed through a
 * plain get/set property over a backing field. InitializeDefaults turns on crash reporting and
 * turns off every other flag, but seeds the list only when it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Storage
{
   [Serializable]
   public class ContrioServerPreferences
   {
      private List<string> _ethernetInfo = new List<string>();
      private bool _showCrashReporterLegal;
      /// <summary>
      /// Starts as true, so a new instance already allows crash reporting before InitializeDefaults
      /// is called.
      /// </summary>
      private bool _allowCrashReporting = true;
      private bool _autoAddDiscoveredDevices;
      private bool _showDiscoveredDevicesDialog;
      private bool _autoGoToRunVenue;

      public List<string> EthernetInfo
      {
         get { return _ethernetInfo; }
         set { _ethernetInfo = value; }
      }

      public bool ShowCrashReporterLegal
      {
         get { return _showCrashReporterLegal; }
         set { _showCrashReporterLegal = value; }
      }

      public bool AllowCrashReporting
      {
         get { return _allowCrashReporting; }
         set { _allowCrashReporting = value; }
      }

      public bool AutoAddDiscoveredDevices
      {
         get { return _autoAddDiscoveredDevices; }
         set { _autoAddDiscoveredDevices = value; }
      }

      public bool ShowDiscoveredDevicesDialog
      {
         get { return _showDiscoveredDevicesDialog; }
         set { _showDiscoveredDevicesDialog = value; }
      }

      public bool AutoGoToRunVenue
      {
         get { return _autoGoToRunVenue; }
         set { _autoGoToRunVenue = value; }
      }

      public void InitializeDefaults()
      {
         // The list is seeded only when it has no entries, so an existing selection survives; the
         // flags below are overwritten whatever their current values.
         if (!_ethernetInfo.Any())
         {
            _ethernetInfo.Add("All Adapters");
         }

         _showCrashReporterLegal = false;
         _allowCrashReporting = true;
         _autoAddDiscoveredDevices = false;
         _showDiscoveredDevicesDialog = false;
         _autoGoToRunVenue = false;
      }
   }
}
