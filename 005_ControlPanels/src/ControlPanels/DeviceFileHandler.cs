/*
 * Lets the user pick a device file through Windows Forms dialogs, then either loads that file onto
 * one or more nodes or saves a single node to it. The chosen folder is stored in the Performance
 * Manager preferences or the general preferences, depending on ApplicationState. LoadDeviceXml
 * uses reflection to find a factory in the node's product assembly and checks whether the file's
 * extension is one that factory converts. Matching files are read as text and converted; all other
 * files go to the node's own LoadXml. Saving shows the save dialog again until the user confirms a
 * target or cancels, then writes the file while a serialization culture is pushed, popping it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;
using Foundation.Interfaces;
using Foundation;
using Foundation.Attributes;
using Utilities;

namespace ControlPanels
{
	public class DeviceFileHandler : IDeviceFileHandler
	{
		private const string SAVE_CHANGES = "Save Changes";
		private const string MSG_PATH_NAME_LONG = "The path is too long. Try a shorter name.";

		/// <summary>
		/// Set by SaveDeviceFile before the dialog opens and read by OnSaveOptionClicked while the
		/// dialog is open, so it always holds the extension of the save in progress.
		/// </summary>
		private string _productExtDevice;
		protected readonly IUpdatePanelPresets _updatePanelPresets;
		protected readonly INodeAggregator _nodeAggregator;

		public DeviceFileHandler(IUpdatePanelPresets updatePanelPresets, INodeAggregator nodeAggregator)
		{
			if (updatePanelPresets == null || nodeAggregator == null)
			{
				throw new ArgumentNullException("DeviceFileHandler");
			}

			_updatePanelPresets = updatePanelPresets;
			_nodeAggregator = nodeAggregator;
		}

		/// <summary>
		/// Prompt the user to open a file and then load it.
		/// </summary>
		/// 
		/// <param name="nodes">nodes to load</param>
		public void OpenDeviceFile(IEnumerable<INode> nodes)
		{
			if (nodes != null)
			{
				// Only the first node supplies the filter and the converter list, but every node
				// in the sequence is later loaded from the same chosen file.
				INode node = nodes.First();

				OpenFileDialog dlg = new OpenFileDialog();
				if (ApplicationState.IsPerformanceManager)
				{
					if (TeltaNexApplication.PMPreferences.DefaultStartDirectory.Length > 0)
					{
						dlg.InitialDirectory = TeltaNexApplication.PMPreferences.DefaultStartDirectory;
					}
				}
				else
				{
					if (TeltaNexApplication.Preferences.DefaultStartDirectory.Length > 0)
					{
						dlg.InitialDirectory = TeltaNexApplication.Preferences.DefaultStartDirectory;
					}
				}
				string productExt = node.ProductExtension;

				dlg.DefaultExt = "Device";
				// For example, an extension "Ab" gives a filter that matches names ending in
				// "Ab.Device".
				dlg.Filter = node.ProductInfo.ProductName + " Files|*" + productExt + ".Device";
				Assembly nodeAssembly = AssemblyLoader.GetAssembly(node.ProductInfo.DllFileName);
				IAbstractNodeFactory abstractCreator = GetNodeFactoryForAssembly(nodeAssembly);
				if (abstractCreator != null)
				{
					// Each description is appended as further filter pairs, so it must use the
					// "label|*ext" form that LoadDeviceXml parses later.
					string[] xmlExtDescriptions = abstractCreator.GetConvertibleFileExtensionDescriptions(node.GetType());
					foreach (string xmlExtDescription in xmlExtDescriptions)
					{
						dlg.Filter = dlg.Filter + "|" + xmlExtDescription;
					}
				}
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					var fi = new FileInfo(dlg.FileName);
					if (ApplicationState.IsPerformanceManager)
					{
						TeltaNexApplication.PMPreferences.DefaultStartDirectory = fi.Directory.FullName;
					}
					else
					{
						TeltaNexApplication.Preferences.DefaultStartDirectory = fi.Directory.FullName;
					}

					// The wait cursor and the SerializeAll suspension are scoped by using blocks,
					// so both end when loading returns or throws.
					using (new WaitCursor())
					{
						using (new SuspendAction(SuspendAction.SuspendActionType.SerializeAll))
						{
							BusyState.SetBusy();
							if (LoadDeviceXml(dlg.FileName, nodes))
							{
								EventLog.TeltaNexLog.Log(new EventLog.LogEntry(0,
										EventLog.logType.Information,
										EventLog.logCategory.Device,
										EventLog.logPriority.Low,
										DateTime.Now,
										"Device Open",
										"Successfully opened file " + dlg.FileName + ". "));
								// Presets are refreshed only when every node loaded successfully,
								// and only for the first node's address.
								_updatePanelPresets.UpdatePanelPresetsFromDevice(node.Address);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Save node or cabinet as a device file 
		/// </summary>
		public void SaveDeviceFile(INode deviceToSave)
		{
			if (deviceToSave != null)
			{
				string productExt = deviceToSave.ProductExtension;
				// For example, an extension "Ab" gives "Ab.Device", which serves as DefaultExt and
				// in the FileOk length check.
				_productExtDevice = string.Format("{0}.Device", productExt);

				SaveFileDialog dlg = new SaveFileDialog();

				dlg.Filter = string.Format("{0} Files|*{1}.Device", deviceToSave.ProductInfo.ProductName, productExt);
				dlg.SupportMultiDottedExtensions = true; //Solves problem of preserving the extension _DEVICE
				// The built-in overwrite prompt is off because the loop below asks about replacing
				// a file with its own Yes/No dialog.
				dlg.OverwritePrompt = false;
				dlg.ValidateNames = true;
				dlg.DefaultExt = _productExtDevice;
				dlg.FileOk += OnSaveOptionClicked;
				bool isDirectoryFound = false;
				string startDirectory = string.Empty;
				if (ApplicationState.IsPerformanceManager)
				{
					isDirectoryFound = TeltaNexApplication.PMPreferences.DefaultStartDirectory.Length > 0;
					startDirectory = TeltaNexApplication.PMPreferences.DefaultStartDirectory;
				}
				else
				{
					isDirectoryFound = TeltaNexApplication.Preferences.DefaultStartDirectory.Length > 0;
					startDirectory = TeltaNexApplication.Preferences.DefaultStartDirectory;
				}
				if (isDirectoryFound)
				{
					dlg.InitialDirectory = startDirectory;
				}

				bool confirmReplace = false;
				// A new file is accepted at once, and an existing file only after Yes. Answering
				// No, or OK with an empty name, shows the dialog again, and Cancel leaves without
				// saving.
				do
				{
					DialogResult result = dlg.ShowDialog();
					if (result == DialogResult.OK && !string.IsNullOrEmpty(dlg.FileName))
					{
						if (dlg.FileName.IndexOf("." + dlg.DefaultExt) == -1 && dlg.FileName.EndsWith(".Device"))
						{
							dlg.FileName = dlg.FileName.Replace(".Device", "");
							dlg.FileName = dlg.FileName + "." + _productExtDevice;
						}

						// The folder is remembered before the existence check, so it is kept even
						// if the user then declines to replace the file.
						if (ApplicationState.IsPerformanceManager)
						{
							TeltaNexApplication.PMPreferences.DefaultStartDirectory = Path.GetDirectoryName(dlg.FileName);
						}
						else
						{
							TeltaNexApplication.Preferences.DefaultStartDirectory = Path.GetDirectoryName(dlg.FileName);
						}

						var fi = new FileInfo(dlg.FileName);
						if (fi.Exists)
						{
							string sMessage = string.Format("File {0} already exists.\n Do you want to replace it?", dlg.FileName);
							Dialog<Answer> rerDialog = new Dialog<Answer>(DialogType.YesNo, SAVE_CHANGES, sMessage, new Answer[] { Answer.Yes, Answer.No });
							if (rerDialog.GivenResponse == Answer.Yes)
							{
								confirmReplace = true;
							}
						}
						else
						{
							confirmReplace = true;
						}
					}
					else if (result == DialogResult.Cancel)
					{
						return;
					}
				} while (!confirmReplace);

				try
				{
					using (new WaitCursor())
					{
						BusyState.SetBusy();
						// The culture pushed here is popped in the finally block, whether SaveXml
						// succeeds, fails or throws.
						TeltaNexCulture.PushSerializationVenueCulture();

						using (new SuspendAction(SuspendAction.SuspendActionType.SerializeAll))
						{
							try
							{
								// A false return from SaveXml logs nothing, and an exception is
								// shown to the user instead of being passed to the caller.
								if (deviceToSave.SaveXml(dlg.FileName))
								{
									EventLog.TeltaNexLog.Log(new EventLog.LogEntry(0,
											EventLog.logType.Information,
											EventLog.logCategory.Device,
											EventLog.logPriority.Low,
											DateTime.Now,
											"Device Save",
											"Successfully saved file " + dlg.FileName + ". "));
								}
							}
							catch (Exception exp)
							{
								MessageBox.Show(exp.Message, "Failed to save device file", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}
					}
				}
				finally
				{
					TeltaNexCulture.PopVenueCulture();
					dlg.FileOk -= OnSaveOptionClicked;
				}
			}
		}

		/// <summary>
		/// FileOk handler that vetoes the dialog's OK when the chosen name is too long, creating a
		/// warning dialog and keeping the save dialog open. A PathTooLongException raised during
		/// the check is handled the same way.
		/// </summary>
		private void OnSaveOptionClicked(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				if (sender is SaveFileDialog)
				{
					// For example, a 250-character name plus "Ab.Device" (9 characters) gives 259
					// and passes, while a 251-character name gives 260 and is refused.
					int pathLength = (sender as SaveFileDialog).FileName.Length + _productExtDevice.Length;
					if (pathLength >= 260)
					{
						Dialog<Answer> rerDialog = new Dialog<Answer>(DialogType.Warning, SAVE_CHANGES, MSG_PATH_NAME_LONG, new Answer[] { Answer.OK });
						e.Cancel = true;
					}
				}
			}
			catch (PathTooLongException)
			{
				Dialog<Answer> rerDialog = new Dialog<Answer>(DialogType.Warning, SAVE_CHANGES, MSG_PATH_NAME_LONG, new Answer[] { Answer.OK });
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Load saved device file onto a node or cabinet
		/// 
		/// A device node accepts only device file
		/// A cabinet node accepts device file and node file
		/// </summary>
		/// <param name="str">The file path</param>
		/// <param name="nodes">The nodes that is going to load the device</param>
		bool LoadDeviceXml(string str, IEnumerable<INode> nodes)
		{
			try
			{
				bool result = true;
				// Apply-to-all is enabled only for multi-node loads, and the finally block resets
				// the VerifyNameChange settings.
				if (nodes.Count() > 1)
				{
					VerifyNameChange.EnableApplyToAll = true;
				}

				foreach (INode node in nodes)
				{
					if (node != null)
					{
						Assembly nodeAssembly = AssemblyLoader.GetAssembly(node.ProductInfo.DllFileName);
						IAbstractNodeFactory abstractNodeFactory = GetNodeFactoryForAssembly(nodeAssembly);
						bool isXMLConverter = false;
						if (abstractNodeFactory != null)
						{
							string[] xmlExtDescriptions = abstractNodeFactory.GetConvertibleFileExtensionDescriptions(node.GetType());
							foreach (string xmlExtDescription in xmlExtDescriptions)
							{
								// For example, "Old files|*.xyz" has "|*" at index 9, so the
								// suffix ".xyz" is taken from index 11 and compared
								// case-insensitively with the end of the path.
								int vbarIndex = xmlExtDescription.LastIndexOf("|*");
								Foundation.TelnetLog.Assert(vbarIndex >= 0);
								if (vbarIndex >= 0)
								{
									int xmlExtIndex = vbarIndex + 2;
									Foundation.TelnetLog.Assert(xmlExtIndex <= xmlExtDescription.Length);
									if (xmlExtIndex <= xmlExtDescription.Length)
									{
										string xmlExtDescriptionSuffix = xmlExtDescription.Substring(xmlExtIndex);
										if (str.EndsWith(xmlExtDescriptionSuffix, StringComparison.CurrentCultureIgnoreCase))
										{
											isXMLConverter = true;
										}
									}
								}
							}
						}
						// A false result from LoadXml marks the overall result false, but the loop
						// still goes on to the remaining nodes.
						if (!isXMLConverter)
						{
							if (!node.LoadXml(str))
							{
								result = false;
							}
						}
						else
						{
							// A converted file is read whole as text and has no success flag;
							// afterwards the aggregator is asked to sync the node's address.
							string xmlContents;
							using (TextReader textReader = File.OpenText(str))
							{
								xmlContents = textReader.ReadToEnd();
							}
							abstractNodeFactory.ConvertXml(xmlContents, node);
							_nodeAggregator.RequestSyncForLoadXml(node.Address);
						}

						// After each load, locate is switched off, FirstTimeForGroup is cleared
						// for the nodes that follow, and the online password is taken from the
						// offline password.
						INodeOperations languageNodeOps = node as INodeOperations;
						if (languageNodeOps != null && languageNodeOps.IsLocateOn)
						{
							languageNodeOps.IsLocateOn = false;
						}
						VerifyNameChange.FirstTimeForGroup = false;
						IAccessControlManager accessControlManager = AccessControlProvider.Manager;
						accessControlManager.UpdateOnlinePasswordFromOfflinePassword(node);
					}
				}
				return result;
			}
			catch (Exception exp)
			{
				EventLog.TeltaNexLog.Log(0,
					EventLog.logType.Error,
					EventLog.logCategory.Device,
					EventLog.logPriority.Low,
					DateTime.Now,
					"LoadDeviceXml",
					exp.ToString());
				return false;
			}
			finally
			{
				VerifyNameChange.ResetDefaultSettings();
			}
		}

		/// <summary>
		/// Returns a new instance of the first type, in GetTypes order, that implements
		/// IAbstractNodeFactory and has a public parameterless constructor. Returns null when the
		/// assembly is null or no such type exists.
		/// </summary>
		private IAbstractNodeFactory GetNodeFactoryForAssembly(Assembly assembly)
		{
			if (assembly != null)
			{
				Type[] assemblyTypes = assembly.GetTypes();
				foreach (Type type in assemblyTypes)
				{
					if (type.GetInterfaces().Contains(typeof(IAbstractNodeFactory)))
					{
						if (type.GetConstructor(Type.EmptyTypes) != null)
						{
							IAbstractNodeFactory abstractFactory = (IAbstractNodeFactory)assembly.CreateInstance(type.FullName);
							return abstractFactory;
						}
					}
				}
			}
			return null;
		}
	}
}
