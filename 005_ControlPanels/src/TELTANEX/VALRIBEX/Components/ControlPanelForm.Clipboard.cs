namespace  TELTANEX.VALRIBEX.Components
{
	using System;
	using System.Linq;
	using System.Windows.Forms;
	using System.Collections;
	using System.Drawing;
	using System.IO;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;

	using TELTANEX.VALRIBEX.Storage;

	using Foundation;
	using Foundation.Events;
	using Foundation.Interfaces;

	using TELTANEX.VALRIBEX.Controls;
	using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;
	
	using TELTANEX.VALRIBEX.Graphs;

	using EventLog;

	using Caliburn.Micro;

	public partial class ControlPanelForm : IDesignerPanel, IHandle<SelectionEvent>, IDisposable, IServiceContainer
	{
			/// <summary>
			/// Recurses into panels and tab pages and sets the copy form's address options from the
			/// first control it finds that has system functions or device state logic. It returns
			/// false as soon as that control is handled, and true only when no control in the tree
			/// decided the options.
			/// </summary>
			private bool AssessReaddressModes(List<Control> ctrlList, CopyRepeatForm frm)
			{
					for (int i = 0; i < ctrlList.Count; i++)
					{
							IHProAddressBumpable bumpable = ctrlList[i] as IHProAddressBumpable;

							if (bumpable != null)
							{
									TeltaNexPanel panel = bumpable as TeltaNexPanel;

									if (panel != null)
									{
											List<Control> panelControls = new List<Control>();

											foreach (Control ctrl in panel.Controls)
											{
													panelControls.Add(ctrl);
											}

											if (!AssessReaddressModes(panelControls, frm))
											{
													return false;
											}
									}
									else
									{
											TeltaNexTabControl2 tabControl = bumpable as TeltaNexTabControl2;

											if (tabControl != null)
											{
													foreach (Control ctrl in tabControl.Controls)
													{
															TeltaNexTabPage2 tabPage = ctrl as TeltaNexTabPage2;

															if (tabPage != null)
															{
																	List<Control> tabPageControls = new List<Control>();
																	foreach (Control tbp in tabPage.Controls)
																	{
																			tabPageControls.Add(tbp);
																	}

																	if (!AssessReaddressModes(tabPageControls, frm))
																	{
																			return false;
																	}
															}
													}
											}

											IDeviceStateLogicSupport support = ctrlList[i] as IDeviceStateLogicSupport;

											ISystemFunctionSupport sysFunctionSupport = ctrlList[i] as ISystemFunctionSupport;

											if (sysFunctionSupport != null || support != null)
											{
													int sysFuncCnt = 0;

													TeltaNexSVControl sv = ctrlList[i] as TeltaNexSVControl;

													if (sysFunctionSupport != null && sysFunctionSupport.SystemFunctions.Count > 0)
													{
															foreach (SystemFunction sysFunc in sysFunctionSupport.SystemFunctions)
															{
																	if (sysFunc.HasDeviceAddress)
																	{
																			sysFuncCnt++;
																	}
															}

															if (sysFuncCnt > 0)
															{
																	frm.EnableNodeAssignmentOptions = true;
															}
															else
															{
																	frm.EnableSystemFuncAssignmentOptions = true;
															}
													}
													else if (sv != null && sv.StateVariableItems.Length > 0)
													{
															frm.EnableAllAssignmentOptions = true;
													}
													else if (support != null && support.DeviceStateLogic.NodeEventList.Count > 0)
													{
															frm.EnableNodeAssignmentOptions = true;
													}
													else
													{
															frm.EnableAssignmentSelectionCombo(false);
													}

													// Returning here stops the scan, so controls later
													// in the list, and the callers' siblings through the
													// recursive false, never change the options.
													return false;
											}
											else
											{
													TeltaNexSVControl svControl = ctrlList[i] as TeltaNexSVControl;

													if (svControl != null)
													{
															if ((svControl is TeltaNexEQGraph && (svControl as TeltaNexEQGraph).GetSVIList().Count > 0) ||
																	(svControl is TeltaNexDynProcessorGraph && (svControl as TeltaNexDynProcessorGraph).GetSVIList().Count > 0))
															{
																	frm.EnableNodeAndObjectAssignmentOptions = true;
															}
															else if (svControl is IPresetTriggerLogicSupport)
															{
																	frm.EnableNodeAssignmentOptions = true;
															}
															else if (svControl.StateVariableItems.Length > 0)
															{
																	frm.EnableAllAssignmentOptions = true;
															}
													}
											}
									}
							}
					}

					return true;
			}

			private void EvaluateDetachedOrReassigned(bool detatchForReassignment, bool copyParam, DuplicateInfo duplicateInfo)
			{
					// The second half reduces to !copyParam. The copy is detached when detachment
					// is requested or when parameters are not copied.
					if (detatchForReassignment || (!copyParam && !detatchForReassignment))
					{
							duplicateInfo.Detach = true;
					}

					// Reassign depends only on a nonzero increment and can be set alongside
					// Detach.
					if (duplicateInfo.IncrementValue != 0)
					{
							duplicateInfo.Reassign = true;
					}
			}

			private List<Control> DuplicateControls(CopyRepeatForm frm, List<Control> ctrlList) 
			{
					int tabIndex = 0;
					int incrementValue = 0;
					BumpType bumpType = BumpType.None;

					// Only one bump type is applied, with node taking precedence over object and
					// object over parameter. If none is chosen the increment stays 0.
					if (frm.IncrementNode)
					{
							incrementValue = frm.IncrementNodeValue;
							bumpType = BumpType.Node;
					}
					else if (frm.IncrementObject)
					{
							incrementValue = frm.IncrementObjectValue;
							bumpType = BumpType.Object;
					}
					else if (frm.IncrementParameter)
					{
							incrementValue = frm.IncrementParameterValue;
							bumpType = BumpType.Param;
					}

					// Creates a list of all created controls.  We do this so that we can
					// easily reverse the list and bring all the controls to the front.
					List<Control> newControls = new List<Control>();

					// All of the top level controls (those not belonging to other controls
					// in the control list)
					List<Control> topLevelControls = GetTopLevelControls(ctrlList, ref tabIndex);

					DuplicateInfo di = new DuplicateInfo(incrementValue, frm.Rows, frm.Columns, frm.XDirection, 
					                                     frm.YDirection, frm.LayoutType, bumpType);

					EvaluateDetachedOrReassigned(frm.DetatchForReassignment, frm.CopyParameter, di);

					// loops through the number of copies
					for (int count = 0; count < frm.NumberCopies; count++)
					{
						// The group structure is duplicated again for every copy, so each copy
						// gets its own groups instead of joining the previous copy's.
						IEnumerable<IGroupable> groupables = DuplicateGroupStructureForControls(ctrlList);
						List<IGroupable> copiedControls = new List<IGroupable>();

							// This loop goes over all the selected controls to find the top-most
							// ones.  When a control is found to be top-most, it, and all of it's
							// children, and recursively, their children are created and added.
							foreach (Control ctrl in topLevelControls)
							{
								// if it's a valid control position
								if (IsValidDuplicatePosition(ctrl, di))
								{
									// So this change doesn't get recorded on the undo stack
									bProcessingUndo = true;

									List<Control> createdControls = CreateDuplicateControls(ctrl, di, ref tabIndex);
									newControls.AddRange(createdControls); // Stores all the created controls
									copiedControls.AddRange(createdControls.OfType<IGroupable>());
								}
							}

							InsertCopiedControlsIntoCopiedGroupStructure(copiedControls, groupables);

							// Changes the output addresses for the duplicated controls
							di.Increment();
					}

					// Brings all the controls that have been created to the front
					foreach (Control ctrl in newControls.Reverse<Control>())
					{
							// Walking the list in reverse means the first created control gets the
							// last BringToFront call and ends up on top.
							ctrl.BringToFront();
					}

								// Set the undo flag to false
					bProcessingUndo = false;

					// Stick this puppy on the undo stack
					UndoCreateControl undoCreateControl = new UndoCreateControl(this, newControls);
					Caretaker.Instance.Add(undoCreateControl);

					CustomForm.PanelChanged = true;

					return (newControls);
			}

			// This makes sure that we don't try to create a control on the layout at a negative
			// location which is not allowed.
			private bool IsValidDuplicatePosition(Control control, DuplicateInfo duplicateInfo) 
			{
					// Both coordinates must be non-negative. A failing control is skipped for this
					// copy with a logged warning, and the other controls in the copy are still
					// created.
					if ((control.Location.X + duplicateInfo.CurrentPoint.X) >= 0 &&
							(control.Location.Y + duplicateInfo.CurrentPoint.Y) >= 0)
					{
							return (true);
					}
					else
					{
							TeltaNexLog.Log(ushort.MinValue, logType.Warning, logCategory.None, logPriority.Low, DateTime.Now, 
							            "Duplicate Controls",  "Can not place control in a negative position on Custom Control Panel.");
					}

					return (false);
			}

			private List<Control> CreateDuplicateControls(Control ctrl, DuplicateInfo duplicateInfo, ref int tabIndex)
			{
					Type controlType = ctrl.GetType();
					List<Control> createdControls = new List<Control>();

					// Creating through the designer host gives the new control a designer
					// component. If a later step throws, the exception is logged, the control is
					// not returned, and it is not added to the undo list.
					Control newCtrl = (Control)host.CreateComponent(controlType);

					try
					{
							// Copies all the published properties of the copied control, PLUS,
							// all the locally set properties
							if (ctrl is IXMLSerializableControl)
							{
							  TeltaNexControlHelper.CopySerializableControl(newCtrl, (IXMLSerializableControl)ctrl, true, false);
								// Only serializable controls are detached or readdressed. Controls
								// copied with CopyControl keep their addresses.
								DuplicateControl(duplicateInfo, newCtrl);
							}
							else
							{
								TeltaNexControlHelper.CopyControl(newCtrl, ctrl, true, host);
							}

							// tabIndex is shared by reference across all copies, so every created
							// control gets the next number after the highest top-level TabIndex.
							newCtrl.TabIndex = tabIndex++;
							// This position is provisional. It is replaced below by
							// LocateFreeSpacePoint once the control has a parent.
							newCtrl.Location = new Point(ctrl.Location.X + duplicateInfo.CurrentPoint.X,
								ctrl.Location.Y + duplicateInfo.CurrentPoint.Y);

							rootDS.ComponentContainer.Add(newCtrl);

							IReferenceService reference = (IReferenceService)rootDS.GetService(typeof(IReferenceService));
							// If the control's name matches the site name, assume that name has
							// not been modified, and we can be sensible and assign a new unique
							// name.  This should solve the problem duplicate controls created with
							// an identical component name
							if (ctrl.Site != null)
							{
								// Text equal to the site name is taken to mean the text was never
								// edited, so the copy gets the unique name from the reference
								// service instead of a duplicate.
								if (newCtrl.Text == ctrl.Site.Name)
								{
									newCtrl.Text = reference.GetName(newCtrl);
								}
							}

							newCtrl.Show();
							createdControls.Add(newCtrl);

							// The copy goes into the original's own parent, so copies of nested
							// controls stay inside the same container.
							ctrl.Parent.Controls.Add(newCtrl);

							// Calculate a location for the new control so that there are no major overlaps.
							newCtrl.Location = LocateFreeSpacePoint(newCtrl.Location, newCtrl);

							// We want this to have the same property values.
							newCtrl.AllowDrop = ctrl.AllowDrop;

							// The copy has the same type as the original, so the original also
							// implements IDiscreetGroupable and the cast below is not null.
							if (newCtrl is IDiscreetGroupable)
							{
								(newCtrl as IDiscreetGroupable).ParentGuid = (ctrl as IDiscreetGroupable).ParentGuid;
							}
					}
					catch (Exception ex)
					{
							TeltaNexLog.Log(ex);
					}

					return (createdControls);
			}

			// Bumps the address on a particular control
			private int DuplicateControl(DuplicateInfo duplicateInfo, Control newCtrl)
			{
					int bumpCnt = 0;
					IHProAddressBumpable bumpable = newCtrl as IHProAddressBumpable;

					// Is the control a thing that can be readdressed?
					if (newCtrl is IHProAddressBumpable)
					{
							// Detaching happens only with no increment. With an increment the
							// address is bumped by the current counter, and nothing is detached.
							if (duplicateInfo.Detach && duplicateInfo.IncrementValue == 0)
							{
									ISystemFunctionSupport sysSupport = newCtrl as ISystemFunctionSupport;
									IPresetTriggerLogicSupport triggerSupport = newCtrl as IPresetTriggerLogicSupport;
									TeltaNexSVControl svControl = newCtrl as TeltaNexSVControl;
									IDeviceStateLogicSupport deviceLogicSupport = newCtrl as IDeviceStateLogicSupport;
									IPartialDeviceStateLogicSupport partialDeviceStateSupport = newCtrl as IPartialDeviceStateLogicSupport;
									IHProContainer container = newCtrl as IHProContainer;

									if (sysSupport != null)
									{
											// Removes it's sys func assignment
											sysSupport.SystemFunctions = null;
									}

									if (svControl != null)
									{
											if (triggerSupport != null)
											{
													triggerSupport.Statement = null;
											}

											svControl.Detach();
									}
									else if (container != null)
									{
											foreach (Control ctrl in container.Controls)
											{
													// For containers that are not SV controls, detaching
													// is applied recursively to every child.
													DuplicateControl(duplicateInfo, ctrl);
											}
									}

									if (deviceLogicSupport != null)
									{
											deviceLogicSupport.DeviceStateLogic = null;
									}

									if (partialDeviceStateSupport != null)
									{
										partialDeviceStateSupport.PartialDeviceStateLogic = null;
									}
							}
							else if (duplicateInfo.IncrementValue != 0)
							{
									bumpable.BumpAddress(duplicateInfo.Counter, duplicateInfo.Type);
							}
					}
					else if (newCtrl is IHProContainer)
					{
							SetupDuplicateChildControls(newCtrl.Controls, duplicateInfo);

							TeltaNexTabControl2 tabControl = newCtrl as TeltaNexTabControl2;

							// For tab controls, we need to go through all the tab pages and redo the addresses
							// on those as well, if present.
							if (tabControl != null)
							{
									foreach (Control ctrl in tabControl.Controls)
									{
											TeltaNexTabPage2 tabPage = ctrl as TeltaNexTabPage2;

											if (tabPage != null)
											{
													DuplicateControl(duplicateInfo, tabPage);
											}
									}
							}
					}

					return bumpCnt;
			}

			// This method takes in a list of primary level controls on a layout
			// and filters out the secondary-level controls, returning a list
			// of only primary level controls.
			private List<Control> GetTopLevelControls(List<Control> ctrlList, ref int tabIndex)
			{
					List<Control> topLevelCtrls = new List<Control>();

					for (int i = 0; i < ctrlList.Count; i++)
					{
							// If the control's parent is the custom form, then it's a primary
							// control.
							if (ctrlList[i].Parent == CustomForm)
							{
									topLevelCtrls.Add(ctrlList[i]);

									// Both branches leave tabIndex one past the highest TabIndex
									// seen so far. For example, selected top-level TabIndex values
									// 3 and 7 give 8.
									if (tabIndex == 0)
									{
											tabIndex = ctrlList[i].TabIndex + 1;
									}
									else if (tabIndex <= ctrlList[i].TabIndex)
									{
											tabIndex = ctrlList[i].TabIndex + 1;
									}
							}
							else if (!IsControlParentInList(ctrlList[i], ctrlList))
							{
									// handles the case where the parent of the control is not
									// in the selection list.
									topLevelCtrls.Add(ctrlList[i]);

									if (tabIndex == 0)
									{
											tabIndex = ctrlList[i].TabIndex + 1;
									}
									else if (tabIndex <= ctrlList[i].TabIndex)
									{
											tabIndex = ctrlList[i].TabIndex + 1;
									}
							}
					}

					return topLevelCtrls;
			}

			// This duplicates all control addresses for a particular section
			private void SetupDuplicateChildControls(Control.ControlCollection controls, DuplicateInfo duplicateInfo)
			{
					foreach (Control ctrl in controls)
					{
							// If it's a container, we need to set the values all the way down
							// the chain until we reach a control with an address.
							if (ctrl is IHProContainer) 
							{
									SetupDuplicateChildControls(ctrl.Controls, duplicateInfo);
							}
					}
			}

			private void OnDuplicate(object sender, EventArgs e)
			{
					DuplicateCommand();
			}

			private List<Control> GetCtrlListFromSelection()
			{
					ISelectionService selService = (ISelectionService)host.GetService(typeof(ISelectionService));

					System.Collections.ICollection comps = selService.GetSelectedComponents();

					// Optimization
					if (comps.Count == 0)
					{
							// Callers must handle null both when nothing is selected and when no
							// selected component is a parented Control.
							return (null);
					}

					List<Control> ctrls = new List<Control>();
					List<Control> secondaryControls = new List<Control>();
					// What we are doing here is construction a mapping between the secondary control, and it's primary
					Hashtable ht = new Hashtable(); 

					IEnumerator enumerator = comps.GetEnumerator();
					while (enumerator.MoveNext())
					{
							if (enumerator.Current is Control)
							{
									Control ctrl = (Control)enumerator.Current;

									if (ctrl.Parent != null)
									{
											// Parents are kept in the order they are first seen.
											// Each parent's selected children are then emitted in
											// the order of its Controls collection, not in
											// selection order.
											if (!ht.ContainsKey(ctrl.Parent))
											{
													ht.Add(ctrl.Parent, new List<Control>());
													secondaryControls.Add(ctrl.Parent);
											}

											((List<Control>)ht[ctrl.Parent]).Add(ctrl);
									}
							}
					}

					// We use this to make sure the controls are ordered in the same order
					// as the list, when we duplicate them.  This becomes more important for
					// multiple selection operations, which need to be in the proper order,
					// (This is getting the order from the enumerator is basically a random
					// order)
					foreach (Control ctrl in secondaryControls)
					{
							List<Control> childCtrls = (List<Control>)ht[ctrl];

							foreach (Control childCtrl in ctrl.Controls)
							{
									if (childCtrls.Contains(childCtrl))
									{
											ctrls.Add(childCtrl);
									}
							}
					}

					if (ctrls.Count == 0)
					{
							return (null);
					}

					return (ctrls);
			}

			private void OnCopyProperties(object sender, EventArgs e)
			{
					CopyVisual();
			}

			private void OnPasteProperties(object sender, EventArgs e)
			{
					PasteVisual();
			}

			private void importFromClipboardToolStripMenuItem_Click(object sender, EventArgs e)
			{		
					ImportFromClipboardCommand();
			}

			private string ExtractLADataFromClipboard(object obj)
			{
					string retVal = "";

					if (obj is MemoryStream)
					{
							MemoryStream stream = (MemoryStream)obj;
							string resultString = SV_XmlConverter.GetStringFromStream(stream);
							// All backslashes are stripped from the clipboard text before it is
							// parsed.
							retVal = resultString.Replace("\\", "");

							// This is sill required on .Net 2.0
							int index = 0;
							// Anything from the first null character onward is dropped, so padding
							// after the XML is not parsed.
							if ((index = retVal.IndexOf('\0')) >= 0)
							{
									retVal = retVal.Substring(0, index);
							}
					}
					else
					{
						retVal = Convert.ToString(obj);
					}

					return retVal;
			}

			private void exportToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
			{
					List<Control> ctrls = GetCtrlListFromSelection();

					if (ctrls != null && ctrls.Count > 0)
					{
							List<StateVariable> svs = new List<StateVariable>();

							// Only SV controls contribute. If no SV control is selected, an empty
							// list is still converted and placed on the clipboard.
							foreach (object obj in ctrls)
							{
									TeltaNexSVControl svControl = obj as TeltaNexSVControl;

									if (svControl != null)
									{
											foreach (StateVariableItem sv in svControl.StateVariableItems)
											{
													svs.Add(sv.SV);
											}
									}
							}

							string clipboardData = SV_XmlConverter.ConvertToXml(svs);

							// This uses a custom clipboard format name, so readers must request
							// the same name.
							Clipboard.SetData("SAHiQnetParameter", clipboardData);
					}
			}

		public void ChangeUndoProcessingFlag(bool on)
		{
				this.bProcessingUndo = on;
		}

		public void CreatePropertyChangedAction(Control ctrl, string propertyName, object oldValue, object newValue)
		{
				// This guard keeps changes raised while undoing, duplicating or notifying from
				// adding their own undo entries.
				if (this.bProcessingUndo)
				{
						return;
				}

			  UndoProperty prop = new UndoProperty(ctrl, propertyName, oldValue, newValue, this);

				// If it doesn't have a new value, don't put it on the stack (don't want to save phantom changes).
				if (prop.HasNewValue)
				{
						Caretaker.Instance.Add(prop);
				}

				// The flag is set around the change service notifications because those can call
				// back into this method.
				bProcessingUndo = true;

				IComponentChangeService changeService = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
				PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(ctrl.GetType());
				// A property name unknown to the type still gets its undo entry, but no change
				// notification is raised.
				PropertyDescriptor descriptor = coll.Find(prop.PropertyName, false);

				if (descriptor != null)
				{
						changeService.OnComponentChanging(ctrl, descriptor);
						changeService.OnComponentChanged(ctrl, descriptor, oldValue, newValue);
				}

				this.bProcessingUndo = false;
				
				// This keeps the selection window up to date with the control's current state
				// (for example, if you reposition it and it's on the bottom of the window.)  This
				// function needs to be called after the undo happens, because we are reading
				// the dimensions of the control, not the old dimensions.
				UpdateSelectionInfo();

				CustomForm.PanelChanged = true;
		}

		public void CreatePropertiesChangedAction(Control ctrl, PropertyChangedItem[] items)
		{
				// Null or empty input records nothing. Otherwise all items form a single undo
				// step.
				if (this.bProcessingUndo || items == null
				   || items.Length == 0)
				{
						return;
				}

				bProcessingUndo = true;

				IComponentChangeService changeService = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
				PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(ctrl.GetType());

				UndoComposite composite = new UndoComposite();

				for (int i = 0; i < items.Length; i++)
				{
						UndoProperty prop = new UndoProperty(ctrl, items[i].PropertyName, items[i].OldValue,
								items[i].NewValue, this);

						composite.Add(prop);

						if (!string.IsNullOrEmpty(prop.PropertyName))
						{
								PropertyDescriptor descriptor = coll.Find(prop.PropertyName, false);
								if (descriptor != null)
								{
										changeService.OnComponentChanging(ctrl, descriptor);
										changeService.OnComponentChanged(ctrl, descriptor, items[i].OldValue, items[i].NewValue);
								}
						}
				}

				Caretaker.Instance.Add(composite);

				this.bProcessingUndo = false;

				// This keeps the selection window up to date with the control's current state
				// (for example, if you reposition it and it's on the bottom of the window.)  This
				// function needs to be called after the undo happens, because we are reading
				// the dimensions of the control, not the old dimensions.
				UpdateSelectionInfo();

				CustomForm.PanelChanged = true;
		}

		public void CreateRemoveControlsAction(List<Control> ctrls)
		{
				// Removals caused by undo or by an ongoing delete are not recorded again.
				if (this.bProcessingUndo || this.bProcessingDelete)
				{
						return;
				}

				UndoDeleteControl rdc = new UndoDeleteControl(this, ctrls);
				Caretaker.Instance.Add(rdc);

				CustomForm.PanelChanged = true;
		}

		public void SetDirty()
		{
			iSimpleApp.IsDirty = true;

			if (CustomForm != null)
			{
				CustomForm.PanelChanged = true;
			}
		}

        private void OnRemoveParameters(object sender, EventArgs e)
        {
			RemoveParametersCommand();
        }

        private void OnEditParameters(object sender, EventArgs e)
        {
			EditParametersCommand();
        }

		public void Move(Dictionary<IAlignable<Point>, Vector2D> elementDeltas)
		{
				var updatedDeltas = new Dictionary<IAlignable<Point>, Vector2D>();

				foreach (var kvp in elementDeltas)
				{
						var previousLocation = kvp.Key.Location;
						// The new location is truncated to whole pixels. The recorded delta is the
						// move actually applied, so a delta of 2.7 from X = 10 gives X = 12 and a
						// recorded delta of 2.
						kvp.Key.Location = new Point((int)(previousLocation.X + kvp.Value.X), (int)(previousLocation.Y + kvp.Value.Y));
						updatedDeltas.Add(kvp.Key, new Vector2D(kvp.Key.Location.X - previousLocation.X, kvp.Key.Location.Y - previousLocation.Y));
				}

				SetupUndoMove(updatedDeltas);
				var selectionService = this.GetService(typeof(ISelectionService)) as ISelectionService;
				var objects = GetSelectionArray();
				// Clearing and then resetting the selection forces selection listeners to refresh
				// for the moved controls.
				selectionService.SetSelectedComponents(null);
				selectionService.SetSelectedComponents(objects);
		}

		private void SetupUndoMove(Dictionary<IAlignable<Point>, Vector2D> elementDeltas)
		{
				List<Control> ctrls = new List<Control>();
				ArrayList list = new ArrayList();

				foreach (var kvp in elementDeltas)
				{
						var ctrl = kvp.Key as Control;

						var delta = kvp.Value;

						if (ctrl != null)
						{
								ctrls.Add(ctrl);
								this.SetupUndoMoveForControl(ctrl, delta, ref list);
						}
						else
						{
								// Any key that is not a Control is treated as a GroupOwner, and
								// every discrete item in the group is recorded with the group's
								// delta.
								var groupOwner = kvp.Key as GroupOwner;

								foreach (var groupable in groupOwner.GetDiscreteItems())
								{
										var dItem = (IDiscreetGroupable)groupable;
										var groupControl = dItem as Control;

										ctrls.Add(groupControl);
										this.SetupUndoMoveForControl(groupControl, delta, ref list);
								}
						}
				}

				Caretaker.Instance.Add(new UndoMove(this, ctrls, list));

				this.PropertyEditor.RefreshGrid();
		}

		private void SetupUndoMoveForControl(Control control, Vector2D delta, ref ArrayList moveList)
		{
				int xOffset = (int)delta.X;
				int yOffset = (int)delta.Y;
				Point point = control.Location;
				// The old position is rebuilt as the current position minus the delta. Only
				// controls tracked in ctrlsParentHash get move data in the undo entry.
				Point oldPoint = new Point(point.X - xOffset, control.Location.Y - yOffset);

				if (ctrlsParentHash.ContainsKey(control))
				{
						Control oldParent = (ctrlsParentHash[control] as ControlParentHistory).oldParent;

						UndoMove.MoveData data = new UndoMove.MoveData(oldPoint, control.Location, oldParent);

						moveList.Add(data);
				}
		}

        public void Handle(SelectionEvent message)
        {
            // All halos in the tree are cleared first, so only controls matching the new selection
            // stay highlighted.
            this.TurnOffHaloOnAllControls(this);

            IEnumerable<IHiQnetLinkObject> items = message.SelectedItems.OfType<IHiQnetLinkObject>();

            foreach (IHiQnetLinkObject obj in items)
            {
                this.TurnOnHaloForControlsContainingSVs(this, obj.HQThingsInLink.OfType<StateVariable>().ToList());
            }

            UpdateSelectionInfo();
            Invalidate(true);
        }

        private void TurnOffHaloOnAllControls(Control control)
        {
            TeltaNexSVControl svControl = control as TeltaNexSVControl;

            if (svControl != null)
            {
                svControl.DrawControlHalo = false;
                svControl.Invalidate();
            }

            foreach (Control child in control.Controls)
            {
                this.TurnOffHaloOnAllControls(child);
            }
        }
	}
}
