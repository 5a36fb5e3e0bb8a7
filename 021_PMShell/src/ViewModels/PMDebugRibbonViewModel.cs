/*
 * Adds the tool buttons of a Debug Tools ribbon tab, each declared by a RibbonComposition
 * attribute on a public method that gives its caption, tab, group, order number, tool type and
 * size. The constructor stores a ribbon composer, an event aggregator and a product service, and
 * Start passes this instance to the composer. The button methods clear undo history and force a
 * garbage collection, write markers to the debug output, open diagnostic windows, or empty stored
 * rack templates and generic speakers.
 */
using Foundation;
using Infragistics.Windows.Ribbon;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Caliburn.Micro;
using PMComponents;
using System;
using System.Diagnostics;
using Utilities;

namespace PMShell.ViewModels
	{
	/// <summary>
	/// Ribbon tool that groups the testing and debugging commands.
	/// </summary>
	public class PMDebugRibbonViewModel : IPMDebugRibbonViewModel
		{   
		private IRibbonComposer _composer;
		private IEventAggregator _events;
		private IPMProducts _addSpeakers;

		public PMDebugRibbonViewModel( IRibbonComposer composer, IEventAggregator events, IPMProducts addSpeakers )
			{
			// All three dependencies go to GuardClause, along with the class name, before any
			// field is assigned.
			GuardClause.Confirm( "PMDebugRibbonViewModel", composer, events, addSpeakers );

            _composer = composer;
            _events = events;
			_addSpeakers = addSpeakers;
            }

        /// <summary>
        /// Nothing hands this object to the composer until Start is called, so its buttons are not
        /// added before then.
        /// </summary>
        public void Start( ) { _composer.Add(this ); }
        public void Stop( ) { }

        /// <summary>
        /// Call Garbage collection - see Caretaker::Clear. ClearUndoCollectGarbage is on the PMDebugRibbonviewModel.
        /// </summary>
        [RibbonComposition("Clear Undo, Collect Garbage", RibbonTabs.DebugTools, RibbonGroups.Tools, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Clear Undo, Collect Garbage")]
        public void ClearUndoCollectGarbage() 
			{ 
			// Undo history is cleared first so that objects held only by it can be reclaimed by
			// the collection that follows, and WaitForPendingFinalizers then blocks until queued
			// finalizers have run.
			Caretaker.Instance.Clear(); 
			GC.Collect();
			GC.WaitForPendingFinalizers();
			}


        /// <summary>
        /// Writes a network trace marker to the debug output
        /// </summary>
        [RibbonComposition("Network Trace", RibbonTabs.DebugTools, RibbonGroups.Tools, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Network Trace")]
        public void NetworkTrace() 
			{ 
			Debug.WriteLine("@@@@@@@ NetworkTrace @@@@@@@");
			}
        

        /// <summary>
        /// Memory usage dialog
        /// </summary>
        [RibbonComposition("Memory Usage", RibbonTabs.DebugTools, RibbonGroups.Tools, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Memory Usage")]
        public void MemoryUsage() 
			{ 
			// Each click creates a new monitor window.
			TeltaNexPerformanceMonitor monitor = new TeltaNexPerformanceMonitor();
			monitor.Show();
			}


        /// <summary>
        /// Parameter Testing dialog
        /// </summary>
        [RibbonComposition("Parameter Tester", RibbonTabs.DebugTools, RibbonGroups.Tools, 6, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Parameter Tester")]
        public void ParameterTester() 
			{ 
			ParameterTesterDialog dlg = new ParameterTesterDialog();
			dlg.Show();
			}


        [RibbonComposition("Preset Parser", RibbonTabs.DebugTools, RibbonGroups.Tools, 8, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Preset Parser")]
        public void PresetParser() { }
        

        /// <summary>
        /// Clear User Libraries.
        /// </summary>
        [RibbonComposition("Clear User Libraries", RibbonTabs.DebugTools, RibbonGroups.Tools, 10, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Clear User Libraries")]
        public void ClearUserLibraries() 
			{
            // Rack templates are cleared first, and then generic speakers are cleared through the
            // injected product service.
            RackTemplateManager.Instance.ClearLibrary();
            _addSpeakers.CleanGenericSpeakersCommand();
            }


        [RibbonComposition("Offline Bandpasses", RibbonTabs.DebugTools, RibbonGroups.Tools, 12, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Offline Bandpasses")]
        public void ShowOfflineBandpasses() { Debug.WriteLine("@@@@@@@ ShowOfflineBandpasses @@@@@@@"); }
        }
    }
