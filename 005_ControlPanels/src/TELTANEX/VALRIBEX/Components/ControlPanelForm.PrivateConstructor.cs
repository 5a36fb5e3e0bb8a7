/*
 * Creates the control panel form through a private constructor that first runs the designer setup,
 * which builds the panel and controls context menus and hooks their Click handlers, then stores
 * the given event aggregator. The class also declares IHandle<SelectionEvent>, so it can receive
 * selection events through an aggregator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Caliburn.Micro;
using ControlPanels;
using Controls;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Components.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;
using Size = System.Drawing.Size;

namespace TELTANEX.VALRIBEX.Components
{
	public partial class ControlPanelForm: LegacyScreen, IDesignerPanel, IKeepRibbonLogicElsewhere, IClipboardCommands,
	                                       IGroup, IEdit, IDelete, IDuplicate, IClipboardVisual, IOrder, IEditParameters,
	                                       IAlign, ISize, ISpace, IReaddress, IThinkICan, IImportFromClipboard, ILaunch,
	                                       IHaveSelectedItems, IInsertControls, IGuardClipboardCommands,
	                                       IServiceContainer, ISupportMenu, IUndoControl,
	                                       ISupportLayout<System.Drawing.Point>, IHandle<SelectionEvent>, IHavePanelPresets
	{
		/// <summary>
		/// Being private, this constructor can be called only from code inside ControlPanelForm.
		/// </summary>
		private ControlPanelForm(IEventAggregator eventAggregator)
		{
			// Builds both context menus and wires their Click handlers and the Closed handler.
			// _eventAggregator is still unset while this runs.
			InitializeComponent();
			// No null check is made here, so the form keeps whatever aggregator it was given.
			_eventAggregator = eventAggregator;
		}
	}
}
