/*
 * Collects the shell's startup dependencies in one list, in constructor argument order, and starts
 * and stops them as a group. Start calls Start on items that implement IStartupDependency, and
 * Stop calls Stop on items that implement IApplicationDependency, each in list order; items
 * implementing neither are skipped by OfType. A debug-only check compares the constructor's
 * parameter count with the number of arguments forwarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Venue;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Products;
using System.Diagnostics;
using System.Windows.Forms;
using Foundation;
using Utilities.Collections;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Storage.Database;
using NetworkUtils;

namespace PMShell
{   
   public class PMStartupDependencies : List<IDependency>, IApplicationDependency
   {

      public PMStartupDependencies(DllLoader dllLoader, ISupportOptions optionsSupport,
                                   VenueExplorerMediator observer, DiscoveredVenueExplorerMediator discoverer,
                                   IDisplayEventLog displayEventLog, IInitializeTeltanexApp initializeTeltanexApp,
                                   IPMToolsRibbonViewModel toolsRibbon, IPMDebugRibbonViewModel debugRibbon,
                                   IPMRunShowRibbonViewModel runShowRibbon, IHaveDefaultState haveDefaultState, 
                                   IPaneFinder paneFinder, IObjectNotificationProvider objectNotification, IValidModeEnforcer validModeEnforcer,
                                   IMesaurementRibbonViewModel msrmtRibbon, DatabaseLoader databaseLoader,
                                   ImportRALRAREXEventLogThrottleInitializer eventLogThrottle,
                                   IHiQnetLinkExplorerItemManager hqLinkExplorerItemManager,
                                   Storage.Explorer.PresetExplorerItemManager presetExplorerItemManager
                 )
      {
         // Every constructor parameter must be forwarded here; the debug check fails when the
         // counts differ, for example 18 parameters but 17 arguments.
         AddDependencies(dllLoader, optionsSupport, observer, discoverer, displayEventLog, initializeTeltanexApp, toolsRibbon, debugRibbon, runShowRibbon, haveDefaultState, paneFinder, objectNotification, validModeEnforcer, msrmtRibbon, databaseLoader, eventLogThrottle, hqLinkExplorerItemManager, presetExplorerItemManager);
      }


      private void AddDependencies(params IDependency[] dep)
      {
         CheckConstructorArgumentsEqualTo(dep.Length);

         foreach (IDependency d in dep)
         {
            Add(d);
         }
      }

      public void Start()
      {
        // Runs in insertion order, so an item passed earlier to the constructor starts before
        // those after it.
        foreach (IStartupDependency startUp in this.OfType<IStartupDependency>())
        {
          startUp.Start();
        } 
      }

      public void Stop()
      {
         foreach (IApplicationDependency d in this.OfType<IApplicationDependency>())
            d.Stop();

      }


      /// <summary>
      /// Conditional removes calls to this method from builds without DEBUG defined. It reads the
      /// first constructor returned by reflection, which here is the only constructor declared.
      /// </summary>
      [Conditional("DEBUG")]
      private void CheckConstructorArgumentsEqualTo(int n)
      {
         TelnetLog.Assert(GetType().GetConstructors()[0].GetParameters().Length.Equals(n),
                          "Start-up dependency was not added, check the AddDependencies method!");
      }
   }
}
