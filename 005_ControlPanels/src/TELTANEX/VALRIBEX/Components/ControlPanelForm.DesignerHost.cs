using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Components.Services;
using Utilities;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;
using Foundation.Extensions;
using TELTANEX.VALRIBEX.Components.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Components
{
	public partial class ControlPanelForm : LegacyScreen, IDesignerPanel, IKeepRibbonLogicElsewhere,
		IClipboardCommands, IGroup, IEdit, IDelete, IDuplicate, IClipboardVisual, IOrder, IEditParameters,
		IAlign, ISize, ISpace, IReaddress, IThinkICan, IImportFromClipboard, ILaunch, IHaveSelectedItems, IInsertControls,
		IGuardClipboardCommands, IDontKnowMyRemote, IWindowViewModel, IHaveDockingPrecedence,
		ISupportMenu, IUndoControl, ISupportLayout<Point>, IHandle<SelectionEvent>, IHavePanelPresets
	{
		#region Private Methods

		/// <summary/>
		private MenuCommand CreateCommandHandler(EventHandler eh, CommandID command)
		{
			return new MenuCommand(eh, command) { Enabled = true, Visible = true, Supported = true };
		}



		/// <summary>
		/// Handles the Closed event of the ControlPanelForm control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void ControlPanelForm_Closed(object sender, EventArgs e)
		{
			// The closed form leaves the alert manager whether or not the designer cleanup below runs.
			AlertManager.Remove(this);
			// Cleanup runs at most once. The flag is set only at the end of InitializeDesigner and
			// cleared in FormCloseCleanup, so a form that never finished setup, or a second call
			// from Dispose after a real close, does nothing here.
			if (!_closeCleanupNeedsToBeCalled)
				return;
			// The copy/paste property source belongs to this panel, so the stored control and
			// properties are dropped with it. Sources from other panels are kept.
			if (_copyPasteProperties_Control != null && _copyPasteProperties_Control.ParentForm == form)
			{
				_copyPasteProperties_Control = null;
				_copyPasteProperties_Properties = null;
			}
			// The command set is cleared on the root design surface before the panel is updated or
			// reaped and before its services are removed.
			ClearCommandSetWorkaround clearCommandSetWorkaround = new ClearCommandSetWorkaround(rootDS);
			clearCommandSetWorkaround.DoClear();
			try
			{
				// CloseWithNoUpdate discards the panel through the reaper. Otherwise the panel
				// model takes the edited panel back.
				if (CloseWithNoUpdate)
					GrimReaper.Instance.Reap(this);
				else
				{
					CustomPanelModel.Instance.UpdateCustomPanelFormOnClose(CustomForm);
				}
			}
			catch (Win32Exception)
			{
			}
			finally
			{
				// This runs in finally, so the design surface is torn down even when the update or
				// reap throws.
				FormCloseCleanup();
			}
		}

		private void FormCloseCleanup()
		{
			// Unhooking Closed first keeps the handler from running again during the teardown
			// below.
			Closed -= ControlPanelForm_Closed;
			ISelectionService iSel = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
			iSel.SelectionChanged -= new EventHandler(OnSelectionChanged);
			IComponentChangeService iComp = (IComponentChangeService)rootDS.GetService(typeof(IComponentChangeService));
			iComp.ComponentAdded -= new ComponentEventHandler(ComponentAdded);
			iComp.ComponentChanged -= new ComponentChangedEventHandler(ComponentChanged);
			iComp.ComponentRemoved -= new ComponentEventHandler(ComponentRemoved);
			iComp.ComponentRename -= new ComponentRenameEventHandler(ComponentRename);
			host.TransactionOpened -= new EventHandler(TransactionOpened);
			host.TransactionClosed -= new DesignerTransactionCloseEventHandler(TransactionClosed);
			host.RemoveService(typeof(IDesignerSerializationService));
			host.RemoveService(typeof(DesignerOptionService));

			// Controls are detached from their links before DestroyComponents removes them from
			// the designer.
			form.WalkForm(new FormWalkerCallback(DetachControlsCallback), null);

			form.Close();

			if (form != null && host != null)
			{
				// IsDestroying is set before any component is destroyed, so code in the panel can
				// tell teardown from normal removal.
				form.IsDestroying = true;
				DestroyComponents(form);
			}
			rootDS.Dispose();

			_selectionInfo = null;
			rootDS = null;
			_closeCleanupNeedsToBeCalled = false;
			_eventAggregator.Unsubscribe(this);
		}

		private void DetachControlsCallback(Control ctrl, object args)
		{
			IHProSVControl asSvControl = ctrl as IHProSVControl;
			if (asSvControl != null)
			{
				asSvControl.Detach();
				return;
			}
			TeltaNexControl asTeltaNexControl = ctrl as TeltaNexControl;
			if (asTeltaNexControl != null)
			{
				ControlLinkManager clm = ControlLinkManager.Instance;
				if (clm != null)
					clm.RemoveControl(asTeltaNexControl);
				return;
			}
		}

		/// <summary>
		/// Destroys the components for the container, and all the sub containers
		/// if any of the sub controls are also containers.
		/// </summary>
		/// <param name="container"></param>
		private void DestroyComponents(Control container)
		{
			// make a safe list
			List<Control> pCtrls = new List<Control>();

			// build the safe list
			foreach (Control ctrl in container.Controls)
			{
				// The children are copied into a list first, because destroying components changes
				// container.Controls while it is being walked.
				pCtrls.Add(ctrl);
			}

			// Nested containers are destroyed depth-first, and each container is destroyed only
			// after its children. Only IHProContainer and Form children are recursed into. Other
			// controls that have children are left to host.DestroyComponent.
			foreach (Control control2 in pCtrls)
			{
				if (control2.Controls.Count > 0)
				{
					if (control2 is IHProContainer || control2 is Form)
					{
						DestroyComponents(control2);
					}
				}
			}
			if (host != null)
			{
				host.DestroyComponent(container);
			}
		}

		/// <summary>
		/// Release all resources
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// _disposed makes Dispose run only once, even if it is called again.
			if (!_disposed)
			{
				_disposed = true;
				try
				{
					// Dispose runs the same close path as the Closed event, so cleanup also
					// happens when the form is disposed without being closed. The
					// _closeCleanupNeedsToBeCalled guard stops it from repeating.
					ControlPanelForm_Closed(this, new EventArgs());
				}
				finally
				{
					// Service and reference cleanup is in finally, so it still runs when the close
					// path throws.
					DisposeCleanup();
				}
				if (disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}
		}

		private void DisposeCleanup()
		{
			if (serviceContainer != null)
			{
				if (menuService != null)
				{
					// Each service is removed from the container before it is disposed, so nothing
					// can fetch a disposed service from the container.
					serviceContainer.RemoveService(typeof(IMenuCommandService));
					menuService.Dispose();
					menuService = null;
				}
				if (nameService != null)
				{
					serviceContainer.RemoveService(typeof(INameCreationService));
					nameService.Dispose();
					nameService = null;
				}
				if (tdf != null)
				{
					serviceContainer.RemoveService(typeof(Services.TypeDescriptorFilterService));
					tdf.Dispose();
					tdf = null;
				}

				serviceContainer.RemoveService(typeof(IUndoControl));
				serviceContainer.RemoveService(typeof(IToolboxService));

				// The toolbox's back-reference to this form is cleared so the toolbox no longer
				// points at it.
				controlsToolbox.designForm = null;
				controlsToolbox = null;
				serviceContainer.Dispose();
				serviceContainer = null;
			}

			teltanexPropertyEditor = null;
			form = null;
			menuService = null;

			view = null;
			transCtrls = null;
			designerSerialService = null;
			dsm = null;
			_displayPanels = null;
			host = null;
			iSimpleApp = null;
			_selectionInfo = null;
			rootDS = null;

			if (_eventAggregator != null)
				_eventAggregator.Unsubscribe(this);

			if (ctrlsParentHash != null)
			{
				ctrlsParentHash.Clear();
				ctrlsParentHash = null;
			}

			if (BackgroundImage != null)
			{
				BackgroundImage.Dispose();
				BackgroundImage = null;
			}

			if (_mouseEvents != null)
			{
				_mouseEvents.OnMouseUp -= new MouseEventHandler(OnMouseUp);
				_mouseEvents = null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether app is closing.
		/// </summary>
		/// <value><c>true</c> if app is closing; otherwise, <c>false</c>.</value>
		bool IsAppClosing
		{
			get
			{
				return GrimReaper.Instance.IsApocalypse;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// This does the DSGN part of the form setup.
		/// </summary>
		public void InitializeDesigner(ISimpleApplication simpleApp, IDisplayPanel dispPanel, IPropertiesGrid teltanexPropertyGrid, ControlsToolbox toolBox)
		{
			_eventAggregator.Subscribe(this);

			_displayPanels = dispPanel;
			iSimpleApp = simpleApp;
			tempIsDirty = iSimpleApp.IsDirty;
			teltanexPropertyEditor = teltanexPropertyGrid;
			controlsToolbox = toolBox;

			serviceContainer = new ServiceContainer();
			serviceContainer.AddService(typeof(IUndoControl), this);
			serviceContainer.AddService(typeof(IToolboxService), toolBox);

			InitializeDesignerHelp();
		}

		#endregion

		#region WinForms Methods and Properties

		/// <summary>
		/// Process Windows messages.
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc(ref Message m)
		{
			try
			{
				// _isFormClosing is set before base processing, so handlers that run during the
				// close already see it.
				if (m.Msg == WM_CLOSE)
					_isFormClosing = true;
				base.WndProc(ref m);
				// Mouse activation marks this window as the active workspace. It is published
				// after the base handler has processed the message.
				if (m.Msg == MOUSEACTIVATE)		// when we are clicked on
					_eventAggregator.Publish(new WorkspaceChangedMessage(this));
			}
			catch (Win32Exception)
			{
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Set up all the help and class values for the designer
		/// </summary>
		private void InitializeDesignerHelp()
		{
			string panelName = null;
			FormId formId = null;
			// A hosted form must already be set before designer setup. Without one, setup stops
			// here with an exception.
			if (form == null)
				throw new NotImplementedException("No custom control panel failure");
			else
			{
				panelName = form.PanelName;
				formId = form.FormId;
			}
			Text = "Editing: " + panelName;
			dsm = new DesignSurfaceManager(serviceContainer);
			rootDS = dsm.CreateDesignSurface(serviceContainer);
			host = (IDesignerHost)rootDS.GetService(typeof(IDesignerHost));
			designerSerialService = new DesignerSerializationService(host);
			host.AddService(typeof(IDesignerSerializationService), designerSerialService);
			host.AddService(typeof(ComponentSerializationService), new CodeDomComponentSerializationService(this));
			tdf = new TypeDescriptorFilterService(host);
			// The default filter service is removed first, because a service container does not
			// accept a second service of the same type.
			host.RemoveService(typeof(ITypeDescriptorFilterService));
			host.AddService(typeof(ITypeDescriptorFilterService), tdf);
			LayoutDesignerOptions layoutDesignerOptions = new LayoutDesignerOptions();
			IPreferences preferences = TeltaNexApplication.Preferences;
			gridSize = preferences.CustomPanel_GridSize;
			layoutDesignerOptions.GridSize = gridSize;
			layoutDesignerOptions.ShowGrid = preferences.CustomPanel_ShowGrid;
			layoutDesignerOptions.SnapToGrid = preferences.CustomPanel_SnapToGrid;
			layoutDesignerOptions.UseSnapLines = preferences.CustomPanel_SnapLines;
			DesignerLayoutOptionService designerLayoutOptionService = new DesignerLayoutOptionService(layoutDesignerOptions);
			host.AddService(typeof(DesignerOptionService), designerLayoutOptionService);
			nameService = new NameCreationService(rootDS);
			serviceContainer.AddService(typeof(INameCreationService), nameService);
			menuService = new Services.MenuCommandService(host, this);
			host.AddService(typeof(IMenuCommandService), menuService);

			_selectionInfo = new SelectionInfo(rootDS);

			// The load and the root-control setup run with bProcessingUndo set, so the controls
			// added during loading are not recorded as undo steps.
			rootDS.BeginLoad(typeof(CustomControlPanel));
			bProcessingUndo = true;
			IContainer rootComponent = (IContainer)rootDS.GetService(typeof(IContainer));
			IComponentChangeService iComp = (IComponentChangeService)rootDS.GetService(typeof(IComponentChangeService));
			// ComponentAdded is hooked before the root component is taken, so loaded controls
			// still get their names, parent tracking and AllowDrop. The other change handlers are
			// hooked only after loading.
			iComp.ComponentAdded += new ComponentEventHandler(ComponentAdded);
			
			// After BeginLoad the root CustomControlPanel is the first component in the container.
			CustomControlPanel cTemp = (CustomControlPanel)rootComponent.Components[0];

			if (form == null)
			{
				cTemp.Text = "Custom Control Panel";
				cTemp.Name = panelName;
				cTemp.PanelName = panelName;
				cTemp.FormId = formId;
				cTemp.TopLevel = false;
				cTemp.Icon = Icon;
				form = cTemp;
			}
			else
			{
				// newForm is disposed only after HostForm has moved the content into the designer
				// root.
				CustomControlPanel newForm = new CustomControlPanel(form);
				cTemp.IsInDesignerMode = true;
				cTemp.IsUneditablePanel = form.IsUneditablePanel;
				cTemp.IsSoundwebPanel = form.IsSoundwebPanel;
				form = HostForm(cTemp);
				newForm.Dispose();
			}

			if (form == null)
				return;

			view = (Control)rootDS.View;
			view.Dock = DockStyle.Fill;

			view.BackColor = TeltaNexApplication.DesignerBackgroundColor;
			Controls.Add(view);
			ISelectionService iSel = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
			iSel.SelectionChanged += new EventHandler(OnSelectionChanged);
			iComp.ComponentRemoved += new ComponentEventHandler(ComponentRemoved);
			iComp.ComponentRename += new ComponentRenameEventHandler(ComponentRename);
			iComp.ComponentChanged += new ComponentChangedEventHandler(ComponentChanged);
			host.TransactionOpened += new EventHandler(TransactionOpened);
			host.TransactionClosed += new DesignerTransactionCloseEventHandler(TransactionClosed);
			SetupParentTable();

			// The dirty flag captured before loading is restored, so opening the designer does not
			// by itself mark the application dirty.
			iSimpleApp.IsDirty = tempIsDirty;
			// -1 means no transaction type has been recorded yet.
			transactionType = -1;
			bProcessingUndo = false;

			// Use this EventInterceptor to detect window messages for button down, mouse move, and button up.
			_mouseEvents = new EventInterceptor(rootDS);
			// The interceptor starts disabled and only delivers mouse-up once it is enabled
			// elsewhere.
			_mouseEvents.IsEnabled = false;
			_mouseEvents.OnMouseUp += new MouseEventHandler(OnMouseUp);

			// From this point a close or dispose has full cleanup to do.
			_closeCleanupNeedsToBeCalled = true;
		}

		/// <summary>
		/// When the last transaction closes, records the completed work with the undo caretaker
		/// and clears the data collected for the transaction.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TransactionClosed(object sender, DesignerTransactionCloseEventArgs e)
		{
			bool doUpdate = false;
			// Only the outermost transaction records undo. Nested closes leave the collected data
			// in place.
			if (e.LastTransaction)
			{
				if (e.TransactionCommitted && !bProcessingUndo)
					if (transCtrls.Count > 0)
						switch (transactionType)
						{
							// Type 0 is a complex change, 1 is a create, 3 a move and 4 a resize.
							// Type 2 records no undo step and only refreshes the property editor.
							// A move sets the dirty flag, while the other recorded types mark the
							// panel as changed.
							case 0:
								UndoComplex uic = new UndoComplex(this, transCtrls, transData);
								Caretaker.Instance.Add(uic);
								CustomForm.PanelChanged = true;
								break;

							case 1:
								UndoCreateControl cmd = new UndoCreateControl(this, transCtrls);
								Caretaker.Instance.Add(cmd);
								CustomForm.PanelChanged = true;
								doUpdate = true;
								break;

							case 3:
								UndoMove undoMove = new UndoMove(this, transCtrls, transData);
								Caretaker.Instance.Add(undoMove);
								SetDirty();
								break;

							case 4:
								UndoSize us = new UndoSize(this, transCtrls, transData);
								Caretaker.Instance.Add(us);
								CustomForm.PanelChanged = true;
								break;

							case 2:
								doUpdate = true;
								break;
						}
				// The collected data is reset after every outermost close, including rolled-back
				// ones and ones made while undo is processing, so the next transaction starts
				// empty.
				transactionType = -1;
				transCtrls = null;
				transData = null;
				transactionDesc = null;
				if (moveTransactionData != null)
				{
					moveTransactionData.Clear();
					moveTransactionData = null;
				}

			}
			// After a create, the property editor and selection info are refreshed with the new
			// selection once the transaction has fully closed.
			if (doUpdate && !bProcessingUndo)
			{
				PropertyEditor.SelectedObjects = GetSelectionArray();
				UpdateSelectionInfo();
			}
		}

		/// <summary>
		/// When a transaction opens that involves moving items we store information about them so that if they are deleted
		/// and then undeleted, the undo is happy.
		///
		/// This method collects data about what is being moved so that we can handle the undelete later.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TransactionOpened(object sender, EventArgs e)
		{
			// Nested transactions reuse the lists created by the first one. They are only reset
			// when the last transaction closes.
			if (transCtrls == null)
				transCtrls = new List<Control>();
			if (transData == null)
				transData = new ArrayList();

			transactionDesc = host.TransactionDescription;

			// For a "Move " transaction the names and types of the selected components are
			// captured once, before they may be removed and re-added, so ComponentAdded can give
			// the new copies their old names.
			if (!string.IsNullOrEmpty(transactionDesc) && moveTransactionData == null)
				if (transactionDesc.StartsWith("Move "))
				{
					ICollection comps = GetSelectionArray();
					moveTransactionData = new List<MoveData>();
					foreach (object comp in comps)
					{
						MoveData tmpData = new MoveData();
						tmpData.CtrlName = ((Component)comp).Site.Name;

						tmpData.CtrlType = comp.GetType();
						moveTransactionData.Add(tmpData);
					}
				}
		}

		/// <summary>
		/// Handles the SelectionChanged event of the DesignSurface.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if (!host.InTransaction)
			{
				List<Control> itcs=GetCtrlListFromSelection();
				if (itcs != null)
				{
					List<IGroupable> sitcs = new List<IGroupable>(itcs.OfType<IGroupable>());
					List<IGroupable> groups = GroupOwner.GetGroupOwnersForSet(sitcs);

					// Members of sitcs can also be sitcs so...
					List<IGroupable> realitems = new List<IGroupable>();
					foreach(IGroupable gp in groups)
						realitems.AddRange(gp.GetDiscreteItems());

					// If a selected item belongs to a group, the whole group is added to the
					// selection. That raises SelectionChanged again, and that call, once the
					// counts match, updates the editor. Returning here avoids publishing a partial
					// selection.
					if (sitcs.Count != realitems.Count)
					{
						ISelectionService iSelService = GetService(typeof(ISelectionService)) as ISelectionService;
						iSelService.SetSelectedComponents(realitems, SelectionTypes.Add);
						return;		// Send us a new event in a bit.
					}
				}

				// Do no update these items, if this appears to be an internal shortcut menu.
				object[] iSel = GetSelectionArray();
				// A selection made up of only a ContextMenuStrip is not shown in the editor or
				// published. An empty or multi-item selection is shown.
				bool displayMeItems = iSel == null || iSel.Length != 1 || !(iSel[0] is ContextMenuStrip);
				if (!GrimReaper.Instance.IsObjectBeingReaped(this))
				{
					if (displayMeItems)
					{
						teltanexPropertyEditor.SelectedObjects = iSel;
						UpdateSelectionInfo();
						_eventAggregator.Publish(new SelectionEvent
						{
							SourceType = SelectionSourceType.ControlForm,
							SelectedItems = iSel,
							DeselectedItems = new object[]{}
						});
					}
				}
			}
			// Stuff just passing to others.
			if (da != null)
				da(this, new EventArgs());
		}

		/// <summary>
		/// Updates the property grid.
		/// </summary>
		private void UpdatePropertyGrid()
		{
			// ditto with other new editor - 
			// deny updates whilst the designer is still in this transaction we are adding a control.
			if (!host.InTransaction)
			{
				ISelectionService iSel = (ISelectionService)rootDS.GetService(typeof(ISelectionService));

				if (!bProcessingDelete)
				{
					object[] aComps = (object[])iSel.GetSelectedComponents();
					teltanexPropertyEditor.SelectedObjects = aComps;
				}
			}
		}

		/// <summary>
		/// Returns an array of all items selected in the ControlPanel/Components as an Array
		/// </summary>
		/// <returns>Array of selected components</returns>
		public object[] GetSelectionArray()
		{
			ISelectionService ss = (ISelectionService)Host.GetService(typeof(ISelectionService));

			if (ss == null)
			{
				return new object[] { };
			}
			else
			{
				return (object[])ss.GetSelectedComponents();
			}
		}

		/// <summary>
		/// Will attempt to remove controls from the current selection that are not allowed
		/// to be deleted
		/// </summary>
		private void FilterSelection()
		{
			ISelectionService iSel = (ISelectionService)host.GetService(typeof(ISelectionService));

			if (iSel == null || iSel.SelectionCount == 0)
				return;

			//Filter any delete protected palette items that might be in the selection set.
			List<object> iSelection = new List<object>();
			object[] objs = (object[])iSel.GetSelectedComponents();
			if (objs != null)
				foreach (object o in objs)
					if (!(o is TeltaNexEQCurve || o is EQChannel || o is TeltaNexSelectorButton ||
					o is TeltaNexDynChannel || o is TeltaNexDynProcessorCurve || o is TeltaNexTabPage2))
						iSelection.Add(o);

			// The filtered set replaces the whole selection. If every item was protected, the
			// selection ends up empty.
			iSel.SetSelectedComponents(iSelection.ToArray(), SelectionTypes.Replace);
		}

		/// <summary>
		/// Occurs when a new control is added to the ControlPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComponentAdded(object sender, ComponentEventArgs e)
		{
			if (!bProcessingUndo)
			{
				// Any add during a transaction marks it as a create, whatever type was recorded
				// before.
				transactionType = 1;
				if (transCtrls != null)
					transCtrls.Add((Control)e.Component);

				//  This section attempts to keep track of what's happening so that
				//  the undo process can work in spite of the deletion of the panel
				//  that should have received the message.

				if (!string.IsNullOrEmpty(transactionDesc))
					if (moveTransactionData != null)
					{
						Type compType = e.Component.GetType();
						foreach (MoveData d in moveTransactionData)
						{
							if (transactionDesc.StartsWith("Move ") && d.CtrlType == compType)
							{
								INameCreationService iNS = (INameCreationService)GetService(typeof(INameCreationService));
								IDesignerHost idh = (IDesignerHost)sender;
								// The old name is only given back if it is valid and still free.
								// Otherwise the newly generated name stays.
								if (iNS.IsValidName(d.CtrlName) && idh.Container.Components[d.CtrlName] == null)
								{
									// SPECIAL CASE FOR TeltaNexWidgetPanel
									if (e.Component is IControlInfo)
										((IControlInfo)e.Component).CtrlName = d.CtrlName;
									else
										e.Component.Site.Name = d.CtrlName;

									if (e.Component is TeltaNexWidgetPanel)
									{
										TeltaNexWidgetPanel tmp = (TeltaNexWidgetPanel)e.Component;
										// ix counts only the SV child controls, so they are
										// matched to WidgetAssignments in order.
										int ix = 0;
										foreach (System.Windows.Forms.Control c in tmp.Controls)
										{
											if (c is TeltaNexSVControl)
											{
												TeltaNexSVControl svc = (TeltaNexSVControl)c;
												tmp.FixupWidgetAssignment(tmp.WidgetAssignments[ix].ControlName,
													((TeltaNexControl)svc).CtrlName, svc);
												ix++;
											}
										}
									}
								}

								// Only the first saved entry of a matching type is used and then
								// removed, even when its name could not be applied.
								moveTransactionData.Remove(d);
								break;
							}
						}
					}

				Control ctrl = (Control)e.Component;
				ctrl.Name = e.Component.Site.Name;

				ctrl.ParentChanged += new EventHandler(Control_ParentChanged);
				// The handler is called once directly so the control's current parent is recorded
				// right away.
				this.Control_ParentChanged(ctrl, EventArgs.Empty);

				if (ctrl is TeltaNexSVControl || ctrl is TeltaNexComplexSVControl ||
					ctrl is IHProContainer || ctrl is TeltaNexOnOffSystemButton)
				{
					ctrl.AllowDrop = true;
				}
				else
				{
					ctrl.AllowDrop = false;
				}
			}
			else
			{
				// Control added during undo.
				Control ctrl = (Control)e.Component;
				ctrl.Name = e.Component.Site.Name;
				ctrl.ParentChanged += new EventHandler(Control_ParentChanged);
				this.Control_ParentChanged(ctrl, EventArgs.Empty);
				if (ctrl is TeltaNexSVControl || ctrl is TeltaNexComplexSVControl ||
					ctrl is IHProContainer || ctrl is TeltaNexOnOffSystemButton)
				{
					ctrl.AllowDrop = true;
				}
				else
				{
					ctrl.AllowDrop = false;
				}
			}
		}

		/// <summary>
		/// Occurs when a new control is removed from the ControlPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComponentRemoved(object sender, ComponentEventArgs e)
		{
			Control ctrl = (Control)e.Component;
			ctrl.ParentChanged -= new EventHandler(Control_ParentChanged);

			// The removed control's entry leaves the parent table, so the table keeps no reference
			// to it.
			if (ctrlsParentHash.ContainsKey(ctrl))
				ctrlsParentHash.Remove(ctrl);

			// When the root panel itself is removed, it is not selected again.
			if (ctrl == CustomForm)
				return;

			ISelectionService iSel = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
			List<object> objs = new List<object>();
			objs.Add(CustomForm);

			// Select the form when a control is deleted. Otherwise, empty objects go to property grid which offends .net.
			if (iSel != null)
				iSel.SetSelectedComponents(objs);
		}

		/// <summary>
		/// Occurs when an existing control is renamed on the ControlPanel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComponentRename(object sender, ComponentRenameEventArgs e)
		{
			if (e.Component is CustomControlPanel)
			{
				// Renaming the root panel also renames it in the panel model and updates this
				// window's name and caption.
				CustomPanelModel.Instance.RenamePanel(e.OldName, e.NewName);
				Name = e.NewName;
				Text = e.NewName;
			}
		}

		#endregion
	}
}
