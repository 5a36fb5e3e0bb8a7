/*
 * Builds the preset database on a background thread by reading PresetDatabase.Instance, whose
 * first access creates the singleton and fills its tables. Stop aborts that thread only while it
 * is still running, and any exception during loading is written to debug output.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Foundation;
using Foundation.Interfaces;

namespace Storage.Database
{
   public class DatabaseLoader : IApplicationDependency, IStartupDependency
   {
      private Thread _thread;

      public void Start()
      {
         _thread = new Thread(ThreadLoadDatabase);
         _thread.Start();
      }

      public void Stop()
      {
         AbortThread();
      }

      private void ThreadLoadDatabase()
      {
         Stopwatch stopwatch = new Stopwatch();
         stopwatch.Start();
         try
         {
            // Reading Instance is the step that matters: its first access constructs the database
            // and fills its eager tables.
            PresetDatabase pldb = PresetDatabase.Instance;
         }
         catch (Exception ex)
         {
            Debug.WriteLine(ex);
         }
         // Clearing the reference when loading ends means a later Stop finds no thread to abort.
         _thread = null;
      }

      private void AbortThread()
      {
         if (_thread == null) return;
         if (!_thread.IsAlive) return;
         try
         {
            _thread.Abort();
         }
         catch (ThreadAbortException)
         {
            // all good
         }
         _thread = null;
      }
   }
}
