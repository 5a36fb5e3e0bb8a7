/*
 * Reads a venue file: the constructor opens the file, reads its header and a table of contents of
 * fixed-size entry records, and each Read method then pulls one entry type out of the still-open
 * stream as XML and hands it to the matching model, view or manager. The full constructor stores
 * the collaborators those readers write into, while the header-only constructor, used by the
 * static LoadVenueFileNodes, just opens the file and builds the table. Setting IsImporting changes
 * several readers: ReadDevices records the devices it places so that ReadVenueModel can reposition
 * them afterwards, and group conflicts cancel the import. The header version is copied into a
 * static field on PMVenueFileHeader, and Close puts it back, so Close should follow every load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Windows;

using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.AVB;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Caliburn.Micro;
using Foundation;

using Utilities;
using Utilities.Exceptions;
using Utilities.ImportExport;
using Utilities.ViewModels;

using PMComponents;
using Foundation.Interfaces;
using Foundation.Interfaces.Events.User;
using PMComponents.ViewModels;
using PMAccessControl;
using AccessControl;
using AccessControl.TestObjects;

namespace PMShell
{
	/// <summary>
	/// A class for PMShell implementation of a virtual VenueFileReader. Venue-versioning-dependent algorithms go here.
	/// </summary>
	public class PMVenueFileReader : IVenueFileReader
	{
		#region properties
		/// <summary>
		/// Set only by the full constructor; ReadAccessControl passes it to the login checks so
		/// they can name the file.
		/// </summary>
		private readonly string _venueFileName = String.Empty;
		readonly ProductInfoCollection _productInfoCollection;
		readonly IScreen _surface;
		readonly IVenueViewModelFactory _venueViewModelFactory;
		readonly IVenueModel _venueModel;
		readonly IProductFactory _productFactory;
		readonly INodeAggregator _nodeManager;
		readonly IPanelDesignerFactory _panelDesignerFactory;
		readonly ICustomPanelGallery _customPanelGallery;
		readonly IVenuePresetRecall _venueRecall;
		readonly INodeCollectionFactory _nodeCollectionFactory;
		readonly ISystemFunctions _systemFunctions;
		readonly IExplorer _explorer;
		readonly IGenericSpeakerManager _genericSpeakerManager;

		/// <summary>
		/// Opened read-only by OpenFileReadVenueFileHeader and left open so that every Read method
		/// can fetch its entry through the table of contents; Close releases it.
		/// </summary>
		public FileStream VenueFile;
		/// <summary>
		/// Header version, compared against 2.2 by ScaleFactor and ReadDeviceGroup to handle files
		/// written before that version.
		/// </summary>
		private float _version;
		/// <summary>
		/// One VenueFileEntry per header entry, in file order; FileHelper uses it to find each
		/// entry's stream by EntryType.
		/// </summary>
		private List<VenueFileEntry> _tableOfContents;
		bool _isImporting;
		/// <summary>
		/// Filled by ReadDevices only while importing, and read by RearrangeDevices from
		/// ReadVenueModel, so ReadDevices has to run before ReadVenueModel for imported devices to
		/// be repositioned.
		/// </summary>
		readonly IList<IVenueObject> _importedDeviceList;
		/// <summary>
		/// When ReadVenueModel imports, it replaces device-group GUIDs in the model XML using these
		/// pairs, but only if the dictionary holds at least one entry.
		/// </summary>
		readonly Dictionary<string, string> _collectionConflictKeys;
        IEventAggregator _events;
        
        /// <summary>
		/// Gets the list of Venue File Entries (aka 'Table of Contents')
		/// </summary>
		public List<VenueFileEntry> TableOfContents
		{
			get { return _tableOfContents; }
		}
		
		#endregion properties

		#region constructors

		public PMVenueFileReader( string venueFileName,
		                          IScreen venueView,
		                          IVenueViewModelFactory viewModelFactory,
		                          IVenueModel venueModel,
		                          IProductFactory productFactory,
		                          INodeAggregator nodeManager,
		                          IControlPanelFactory panelFactory,
		                          IPanelDesignerFactory panelDesignerFactory,
		                          ICustomPanelGallery customPanelGallery,
		                          IWindowGovernor windowGovernor,
		                          IEventAggregator events,
		                          ISurfaceFactory surfaceFactory,
		                          IVenuePresetRecall venueRecall,
		                          INodeCollectionFactory nodeCollectionFactory,
		                          ProductInfoCollection productInfoCollection,
		                          ISystemFunctions systemFunctions,
                                  IExplorer explorer,
                                  ICombinableRoomManager combinableRoomManager,
                                  IGenericSpeakerManager genericSpeakerManager)
		{
			// Every dependency is required, and so is a non-empty path; combinableRoomManager,
			// panelFactory, windowGovernor and surfaceFactory are checked but not stored.
			if ((String.IsNullOrEmpty (venueFileName)) ||
				(venueView == null) ||
				(viewModelFactory == null) ||
				(venueModel == null) ||
				(productFactory == null) ||
				(nodeManager == null) ||
				(panelFactory == null) ||
				(panelDesignerFactory == null) ||
				(customPanelGallery == null) ||
				(windowGovernor == null) ||
				(events == null) ||
				(surfaceFactory == null) ||
				(venueRecall == null) ||
				(nodeCollectionFactory == null) ||
				(productInfoCollection == null) ||
				(systemFunctions == null) ||
                (explorer == null) ||
                (combinableRoomManager == null) ||
                (genericSpeakerManager == null))
			{
				throw new ArgumentNullException ("VenueFileReader constructor.");
			}
			_venueViewModelFactory = viewModelFactory;
			_venueModel = venueModel;
			_surface = venueView;
			_productFactory = productFactory;
			_nodeManager = nodeManager;
			_panelDesignerFactory = panelDesignerFactory;
			_customPanelGallery = customPanelGallery;
			// Registers this reader with the event aggregator, which ReadGenericSpeakerManager
			// also uses to publish its loaded event.
			_events = events; _events.Subscribe(this);
			_venueRecall = venueRecall;
			_nodeCollectionFactory = nodeCollectionFactory;
			_productInfoCollection = productInfoCollection;
			_systemFunctions = systemFunctions;
            _venueFileName = venueFileName;
            _explorer = explorer;
			_genericSpeakerManager = genericSpeakerManager;

			// Opens the file and reads the header and table before the import collections are
			// created; if the file can't be opened, the exception leaves no reader behind.
			ContructVenueFileHeaderIndexTable(venueFileName);
			_importedDeviceList = new List<IVenueObject>();
			_collectionConflictKeys = new Dictionary<string, string>();
		}
		
		/// <summary>
		/// One-arg constructor that only reads the header and the table of contents (avoids creating entire application)
		/// </summary>
		/// <param name="path"></param>
		protected PMVenueFileReader (string path)
		{
			// Only VenueFile, _version and _tableOfContents get set here, and the other fields
			// stay null, so such an instance is suitable only for reading entries directly, as
			// LoadVenueFileNodes does.
			ContructVenueFileHeaderIndexTable(path);
		}

		
		#endregion constructors

		#region methods

		/// <summary>
		/// Order matters: the header has to be read first, because ConstructIndexTable reads its
		/// records from wherever the stream stopped after the header.
		/// </summary>
		private void ContructVenueFileHeaderIndexTable( String venueFileName)
		{
			// open the venue file
			PMVenueFileHeader header = OpenFileReadVenueFileHeader (venueFileName);

			// database version
			_version = header.Version;

			// construct the index table
			ConstructIndexTable (header.NumberOfEntries);

            // For now, we need a static variable in venue file header to signal the version for string length
            PMVenueFileHeader.loadingVersion = _version;
		}

		/// <summary>
		/// Closes the matched venue file's file stream.
		/// </summary>
		public void Close ()
		{
			// VenueFile is null only when opening the file failed, so Close is also safe to call
			// on a reader that never opened its file.
			if (VenueFile != null)
			{
					VenueFile.Close ();
			}
			// Resets the shared static version that the constructor set from this file's header.
			PMVenueFileHeader.loadingVersion = 4f;
		}
		
		/// <summary>
		/// Files of version 2.2 or later give 1, and older files give 3; for example, a version of
		/// 2.1 yields 3.
		/// </summary>
		protected int ScaleFactor
		{
			get { return _version >= 2.2f ? 1 : 3; }
		}
		
		/// <summary>
		/// Set by the caller before the Read methods run; ReadDevices, ReadDeviceGroups,
		/// ReadVenueModel and ReadDeviceGroup all check it.
		/// </summary>
		public bool IsImporting
		{
			get {return _isImporting;}
			set {_isImporting = value;}
		}

		public void ReadVenueRecalls()
		{
			// A null stream means the file has no such entry, and the existing recall collection
			// is then left as it is.
			MemoryStream venueReCallXml = FileHelper.GetStreamFromEntry (EntryType.VenueRecalls, VenueFile, _tableOfContents);
			if (venueReCallXml == null)
				return;

			XmlTextReader venueRecallTxtReader = new XmlTextReader (venueReCallXml) { WhitespaceHandling = WhitespaceHandling.None };
			venueRecallTxtReader.MoveToContent ();
			// The collection is fetched before Initialize and cleared after it, so what ends up in
			// it is exactly the file's recalls.
			MasterVenueRecallCollection venueRecallCol = this._venueRecall.GetVenuePresetCollection ();
			_venueRecall.Initialize();
			venueRecallCol.Clear();
			venueRecallCol.FromXml (venueRecallTxtReader);
		}

		public void ReadVenueView ()
		{
			MemoryStream venueViewStream =
				FileHelper.GetStreamFromEntry (EntryType.VenueView, VenueFile, _tableOfContents);
			if (venueViewStream == null)
			{
				return;
			}

			XmlTextReader venueViewReader = new XmlTextReader (venueViewStream) { WhitespaceHandling = WhitespaceHandling.None };
			venueViewReader.MoveToContent ();
			// Only a surface that implements IStreamXml restores its view state; any other surface
			// ignores the entry.
			IStreamXml streamXml = _surface as IStreamXml;
			if (streamXml != null) streamXml.FromXml (venueViewReader);
		}


		
		/// <summary>
		/// Reads an embedded Data Access Control XML or PM Access Control XML
		/// and then asks for a login if access control is enabled.
		/// </summary>
		/// <returns>True if file successfully loaded, false otherwise</returns>
		public bool ReadAccessControl ()
		{
			MemoryStream acXml =
				FileHelper.GetStreamFromEntry (EntryType.AccessControl, VenueFile, _tableOfContents);
			// Without an access-control entry, the file still goes through the standard login
			// check below.
			if (acXml != null)
			{
				XmlTextReader xmlTextReader = new XmlTextReader (acXml) { WhitespaceHandling = WhitespaceHandling.None };
				xmlTextReader.MoveToContent();

                // The root element name selects the serializer: DataAccessControl goes to the
                // shared manager and then to the standard login check, PMAccessControl uses the PM
                // manager and its own login, and any other name is reported but still falls
                // through to the standard check.
                if (xmlTextReader.Name == "DataAccessControl")
                {
                    AccessControlManager.FromXml(xmlTextReader);
                }
                else if (xmlTextReader.Name == "PMAccessControl")
                {
                    // An entry changed outside the program fails its hash and the file is not loaded.
                    if (!PMAccessControlManager.FromXml(xmlTextReader))
                        return false;
                    // The PM path returns here and never reaches the standard check that follows.
                    return PMDoFileLoadAccessControl(_venueFileName);
                }
                else
                    TelnetLog.Fail("Bogus access control serialization");
            }
			// do "venue file load" thing

            return DoFileLoadAccessControl(_venueFileName, AuthenticationMode.Login);
		}

		/// <summary>
		/// Returns true when access control is off or not set up, or when the user logs in or gets
		/// the default user; every other outcome logs the refusal, starts a fresh session and
		/// returns false.
		/// </summary>
		private bool DoFileLoadAccessControl (string venueFile, AuthenticationMode authMode)
		{
			Session session = AccessControlManager.CurrentSession;

			// With no session, or access control switched off, no login is asked for.
			if (session == null || !session.IsAccessControlEnabled)
			{
				return true;
			}

			AuthenticationResult result = _systemFunctions.AuthenticateAndChangeUser (authMode);

			// do default (engineer) login
			if (result == AuthenticationResult.DefaultUser)
			{
				return true;
			}

			// do login
			if (result == AuthenticationResult.LoggedOn)
			{
				return true;
			}
			// The error box appears only when the file has no default user and no test credentials
			// are set; the refusal is logged and false is returned either way.
			if (!AccessControlManager.HasDefaultUser && !ACLoginTester.HasCredentails)
			{
				// should never happen since we can't create such a file ourselves.
				string message = String.Format ("No valid login occurred for venue file '{0}'.  The file cannot be loaded", venueFile);

				WPFMessageBoxResult dialogResult =
					WPFMessageBox.Show ("Error Opening Venue File",
					                    message,
					                    WPFMessageBoxButtons.Ok,
					                    WPFMessageBoxImage.Error);
			}
			EventLog.TeltaNexLog.Log(TeltaNexApplication.Preferences.AppIQNetAddrInfo,
				                   EventLog.logType.acc,
				                   EventLog.logCategory.load,
				                   EventLog.logPriority.low,
				                   DateTime.Now,
				                   "Loading Venue File",
				                   "No valid user name and password were entered to access the venue file.  " +
				                   "The file was not loaded.");
			// A new session is started so that the rejected attempt leaves no partial login
			// behind.
			AccessControlManager.CreateNewSession();
			return false;
		}
		
		/// <summary>
		/// Asks for a login only if the PM manager exists and has a system engineer; confirming the
		/// switch-user dialog loads the file, while cancelling or closing it logs the refusal,
		/// starts a new session and returns false.
		/// </summary>
		private bool PMDoFileLoadAccessControl (string venueFile)
		{
			if (PMAccessControlManager.Instance == null || (PMAccessControlManager.Instance.SystemEngineer == null))
				return true;
			
			SwitchUserDialog switchUserDialog = new SwitchUserDialog();
			switchUserDialog.ShowDialog();

			// DialogResult is a nullable bool, so closing the dialog without choosing counts as a
			// refusal, just like an explicit false.
			if (switchUserDialog.DialogResult.HasValue && switchUserDialog.DialogResult.Value)
				return true;
	
			EventLog.TeltaNexLog.Log(TeltaNexApplication.PMPreferences.AppIQNetAddrInfo,
				                   EventLog.logType.acc,
				                   EventLog.logCategory.load,
				                   EventLog.logPriority.low,
				                   DateTime.Now,
				                   "Loading Venue File",
				                   "No valid user name and password were entered to access the venue file. The file was not loaded.");
			PMAccessControlManager.Instance.CreateNewSession();
			return false;
		}

		/// <summary>
		/// Reads LogicStatements from a venue file.
		/// </summary>
		/// <param name="logicStatements">The container to be filled</param>
		public void ReadLogicStatements (ref List<LogicStatement> logicStatements)
		{
			MemoryStream lsXml =
				FileHelper.GetStreamFromEntry (EntryType.LogicStatements, VenueFile, _tableOfContents);

			if (lsXml == null)
			{
				return;
			}
			
			// The stream is rewound before parsing so the reader starts at the root element.
			lsXml.Seek (0, SeekOrigin.Begin);
			XmlTextReader xmlTextReader = new XmlTextReader (lsXml) { WhitespaceHandling = WhitespaceHandling.None };
			xmlTextReader.MoveToContent ();

			// StatementCount on the root decides how many LogicStatementObject children get read;
			// with StatementCount="2", two statements are appended to the list.
			string countAttribute = xmlTextReader.GetAttribute ("StatementCount");
			uint lsCount;

			// A missing or non-numeric count returns with the list untouched, which is the same
			// outcome as an absent entry.
			if (!uint.TryParse (countAttribute, out lsCount))
			{
				return;
			}

			// Reading proceeds in document order, so each statement has to consume its entire
			// element before ReadEndElement, or the next ReadStartElement won't line up.
			xmlTextReader.ReadStartElement ("LogicStatements");
			while (lsCount > 0)
			{
				xmlTextReader.ReadStartElement ("LogicStatementObject");
				var logicStatement = new LogicStatement();
				logicStatement.FromXML (xmlTextReader, true);
				xmlTextReader.ReadEndElement ();
				// Statements are appended to the list the caller passes in, which is not cleared
				// first.
				logicStatements.Add (logicStatement);
				lsCount--;
			}
		}

		/// <summary>
		/// The scheduler reads its own state from a reader placed on the root element; with no
		/// entry, it stays as it is.
		/// </summary>
		public void ReadScheduler (ref ISupportSchedulerIO scheduler)
		{
			MemoryStream schedulerXml = FileHelper.GetStreamFromEntry(EntryType.Scheduler, VenueFile, _tableOfContents);
			if (schedulerXml != null)
			{
				XmlTextReader xmlTextReader = new XmlTextReader(schedulerXml) { WhitespaceHandling = WhitespaceHandling.None };
				xmlTextReader.MoveToContent();
				scheduler.FromXml(xmlTextReader);
			}
		}
		
		/// <summary>
		/// Imports all Devices (and their Parameters) from the venue.
		/// </summary>
		/// <returns>
		/// True if successful, false otherwise
		/// </returns>
		public bool ReadDevices ()
		{
            // Each Devices stream holds one device: an optional VenueData element first, then the
            // device element carrying its ClassName and Name attributes.
            var deviceStreams = FileHelper.GetStreamsFromEntry(EntryType.Devices, VenueFile, _tableOfContents);

			// An import also takes in the VenueModel entry streams, and clears the devices
			// recorded by any earlier import.
			if ( IsImporting )
			{
				_importedDeviceList.Clear();
                deviceStreams.AddRange(FileHelper.GetStreamsFromEntry(EntryType.VenueModel, VenueFile, _tableOfContents));
			}

			ResolveDeviceConflicts (ref deviceStreams);
			
			// A null list makes an import throw ImportFailureException, while a normal load just
			// returns false.
			if (deviceStreams == null)
			{
				if (IsImporting)
				{
					ImportFailureException importException = new ImportFailureException("Failed to import Devices");
					throw importException;
				}
				return false;
			}

			foreach (MemoryStream stream in deviceStreams)
			{
				// Each stream is rewound, because an earlier step may have left it positioned
				// somewhere else.
				stream.Seek (0, SeekOrigin.Begin);
				XmlTextReader xmlReader = new XmlTextReader (stream) { WhitespaceHandling = WhitespaceHandling.None };
				xmlReader.MoveToContent ();
				// Steps past the wrapper element so the reader sits on either VenueData or the
				// device element.
				xmlReader.ReadStartElement ();

				// pull the containing state out if we have one
				VenueData venueData = new VenueData ();
				// When VenueData is present, its container position is where the device gets
				// placed; otherwise a default VenueData supplies the position.
				if (xmlReader.Name == "VenueData")
				{
					venueData.FromXml (xmlReader);
				}

				// get the class name and name from the xml

				string className = xmlReader.GetAttribute ("ClassName");
				string name = xmlReader.GetAttribute ("Name");
				// A class name with no product info is logged and skipped, so one unknown device
				// doesn't stop the others from loading.
				var prodInfo = _productInfoCollection.GetProdInfoFromClassName(className);
				// second, use productInfo to create a product corresponding
				// to `name` using the passed-in Reader
				if (prodInfo == null)
				{
					string txt = string.Format("Problem reading device: {0} of type {1}", name, className);
					EventLog.TeltaNexLog.Log(0, EventLog.logType.ser, EventLog.logCategory.load, EventLog.logPriority.medium,DateTime.Now,"Serialization Error",txt);
					continue;
				}
				// The factory builds the device from the rest of the reader, using the product
				// name from the product info rather than the class name in the file.
				IVenueDevice newItem = _productFactory.CreateProduct(name, prodInfo.ProductName, xmlReader, false);

				// third, place this item in the tree.  (in default group, nice and inside of container)
				_venueModel.InsertDevice(newItem,_nodeManager.Root.Key, venueData.ContainerPosition);

				// fourth, create an interface element and stylin' 'n' profilin' it
				var surface2 = _surface as Surface<IVenueObject>;
				// The view model is created even when the surface is not a Surface<IVenueObject>;
				// in that case it just isn't added to any view.
				IVenueObject gui = _venueViewModelFactory.Create(newItem, surface2);

				// fifth, pop it onto the view
				if (surface2 == null)
				{
					continue;
				}
				// Imported devices are found again on the surface by key, and the recorded object
				// is whatever the surface holds for that key.
				surface2.Items.Add (gui);
				if (IsImporting)
				{
					IVenueObject newVenueObject = surface2.Find(newItem.Key);
					_importedDeviceList.Add(newVenueObject);
				}
			}
			return true;
		}

		

		public void ReadGroupingTree ()
		{
			MemoryStream deviceGroupsXml =
				FileHelper.GetStreamFromEntry (EntryType.DeviceGroups, VenueFile, _tableOfContents);
			if (deviceGroupsXml != null)
			{
				using (deviceGroupsXml)
				{
                    var streamXDoc = XElement.Load(new XmlTextReader(deviceGroupsXml));
                    GroupingToolboxViewModel.ReadVenueGroups(streamXDoc.Element("VenueGroups"));
				}
			}
		}

		public void ReadUserGroups()
		{
			MemoryStream userGroupsXml =
				FileHelper.GetStreamFromEntry(EntryType.UserGroups, VenueFile, _tableOfContents);
			if (userGroupsXml != null)
			{
				using (userGroupsXml)
				{
					var streamXDoc = XElement.Load(new XmlTextReader(userGroupsXml));
					GroupingToolboxViewModel.ReadUserGroups(streamXDoc.Element("UserGroups"));
				}
			}
		}

		public void ReadEQBandMapping()
		{
			MemoryStream eqBandMapXml =
				FileHelper.GetStreamFromEntry(EntryType.EQBandGroupMapping, VenueFile, _tableOfContents);
			if (eqBandMapXml != null)
			{
				using (eqBandMapXml)
				{
					var streamXDoc = XElement.Load(new XmlTextReader(eqBandMapXml));
					EQTuningPanelViewModel.ReadEQMapping(streamXDoc.Element("EQGroupMapping"));
				}
			}
		}

		/// <summary>
		/// Loads the device nodes of a file without the rest of the application: it opens the file
		/// with the header-only constructor, builds a Node for each device, collects it with its
		/// group path and VenueData, and always closes the file in the finally block.
		/// </summary>
		public static DeviceDataForLoading[] LoadVenueFileNodes (string pathname, NodeCollectionManager.LoadVenueFileNodesCallback callBack,
		                                                         object userContext)
		{
			// WPF registers the pack URI scheme when an Application is constructed, and this path
			// can run before any Application exists.
			if (!UriParser.IsKnownScheme ("pack"))
				new System.Windows.Application ();
			
			// grab the venue file entry in the table of contents
			PMVenueFileReader vfReader = new PMVenueFileReader(pathname);
			// The finally block closes the file and restores the static header version, even when
			// a read throws.
			try
			{
				var devices = new List<DeviceDataForLoading>();
				// The instance's private table is used directly, which is possible because this
				// static method belongs to the same class.
				var streams = FileHelper.GetStreamsFromEntry(EntryType.Devices, vfReader.VenueFile, vfReader._tableOfContents);
				foreach (MemoryStream stream in streams)
				{
					XmlTextReader xmlReader = new XmlTextReader(stream) { WhitespaceHandling = WhitespaceHandling.None };
					xmlReader.MoveToContent();
					xmlReader.ReadStartElement();
					VenueData venueData = new VenueData();
					if (xmlReader.Name.Equals("VenueData"))
					{
						venueData.FromXml(xmlReader);
					}
					string className = xmlReader.GetAttribute("ClassName");
					string name = xmlReader.GetAttribute("Name");
					string address = xmlReader.GetAttribute("Address");
					// GroupPath holds the device's full path, including its name, and the name is
					// trimmed off to leave the containing group.
					string groupPath = xmlReader.GetAttribute("GroupPath");
					// make chop...
					string path = string.Empty;
					if ( groupPath != null )
					{
						// TrimEnd takes off every trailing character that occurs anywhere in name,
						// not the name as a whole; for example, "\\Rack1\\Amp" with name "Amp"
						// gives "\\Rack1\\".
						path = groupPath.TrimEnd(name.ToCharArray());
					}
					// With no group path, or a trim that leaves nothing, the device is placed at
					// the root path "\\".
					if ( path == string.Empty )
					{
						path = "\\";
					}

					try
					{
						//Moved this up. See below reason.
						using (DeserializationGlobalService.SetCoordinator(new DeserializationCoordinator(true)))
						{
							// Address becomes a 16-bit value; a non-numeric or out-of-range value
							// throws, and the catch below logs it and goes on to the next device.
							var venueObj = NodeCollectionManager.CreateProduct(name, className, Convert.ToUInt16(address), false, xmlReader, true);
							// When two nodes have the same address, the first remains intact, but the second is marked as not a NewItem
							// but never added to the NodeCollection.  The effect is that the xml on the second node does not get read.
							
							if (venueObj is Node)
							{
								// Only results that are Node instances are collected; they are
								// marked as matched and remember the original group path.
								var obj = venueObj as Node;
								obj.LoadSimGroupPath = groupPath;
                                devices.Add(new DeviceDataForLoading(obj, path, venueData));
								obj.IsMatched = true;
							}

						}

						// Returning false from the callback stops the loop, and the devices
						// gathered so far are still returned.
						if (callBack != null && !callBack(userContext))
						{
							break; // abort
						}
					}
					catch (Exception ex)
					{
						// An error in one device is reported and logged under its class name, and
						// loading continues with the next stream.
						ExceptionTracker.Send(ex);
						EventLog.TeltaNexLog.Log(0,
						                       EventLog.logType.err,
						                       EventLog.logCategory.load,
						                       EventLog.logPriority.anerror,
						                       DateTime.Now,
						                       className,
						                       ex.ToString());
					}
				}
				return devices.ToArray();
			}
			finally
			{
				vfReader.Close();
			}
		}

		/// <summary>
		/// Reads every NodeCollections stream into racks, arrays, rooms and other containers, and
		/// adds the view object of each into newCollection, which is created when null; returns
		/// false on unreadable XML or on an import with conflicts.
		/// </summary>
		public bool ReadDeviceGroups (ref IList<IVenueObject> newCollection)
		{
            string conflictList = String.Empty;
			if (newCollection == null)
			{
				newCollection = new List<IVenueObject>();
			}
			// Each stream holds one collection element, whose Name attribute is passed on as the
			// collection name.
			var streams = FileHelper.GetStreamsFromEntry(EntryType.NodeCollections, VenueFile, _tableOfContents);
			foreach (MemoryStream stream in streams)
			{ 
				try
				{
                    // The venue culture is pushed for each stream and popped in the finally block,
                    // so number parsing inside the group uses the culture the file was written
                    // with.
                    TeltaNexCulture.PushSerializationVenueCulture();

					var streamXDoc = XElement.Load(new XmlTextReader(stream));
					
					string name = streamXDoc.Attribute("Name").Value;
					// Conflict messages from ReadDeviceGroup build up in conflictList, and its
					// false result does not stop the loop.
					ReadDeviceGroup(_nodeCollectionFactory, streamXDoc, name, ref conflictList, newCollection);
				}
				catch (XmlException ex)
				{
					ExceptionTracker.Send(ex);
					
					// The first malformed stream ends the whole read, and the streams after it are
					// not read.
					var diag = WPFMessageBox.Show(TeltaNexStrings.APP_NAME, 
					                              "The venue file that you are trying to load contains some " +
											      "incompatible data that may prevent the file from loading correctly. To resolve this, " +
											      "open the file in previous Audio Architect version and resave the file from that version.", 
											      WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
					return false;
				}
				finally
				{
                    TeltaNexCulture.PopVenueCulture();
				}
			}

			// Conflicts are acted on only during an import; in a normal load they are collected
			// and then ignored.
			if (!string.IsNullOrEmpty(conflictList) && IsImporting)
			{
				if (newCollection.Count > 0)
				{
					// Any conflict undoes the entire import: every collection already added is
					// removed from the surface and the list is cleared.
					var surface = _surface as Surface<IVenueObject>;
					
					if ( surface != null ) surface.RemoveElements(newCollection.ToList());
					
					newCollection.Clear();
				}
				// conflictList already starts each message with a newline, so each conflict
				// appears on its own line of the dialog.
				var diag = WPFMessageBox.Show("Import Venue File", "No devices could be imported because the following containers have conflicts:" + 
				                              conflictList, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
				return false;
			}

			return true;
		}

		public void ReadCustomControlPanels()
		{
            // Each stream becomes one custom panel designer, and each designer is added to the
            // gallery.
            var streams = FileHelper.GetStreamsFromEntry(EntryType.CustomControlPanels, VenueFile, _tableOfContents);
			
			ResolvePanelConflicts (ref streams, EntryType.CustomControlPanels);

            foreach (var stream in streams)
            {
                stream.Seek(0, SeekOrigin.Begin);
                var xDoc = XElement.Load(new XmlTextReader(stream));
                var typeStr = xDoc.Attribute("PanelType").Value;
                CustomPanelTypes pType;
                Enum.TryParse(typeStr, out pType);
                var designer = _panelDesignerFactory.CreateCustomPanelDesigner(stream);

                _customPanelGallery.AddCustomPanel(designer, null, false,false);
                // Loading stops once the process's Windows user-object count goes over the safe
                // limit; the panel that went over has already been added.
                if (UserObjectInterop.GetUserObjectCount() > UserObjectInterop.SafeWindowsUserObjectLimit)
                    break;
            }
		}
		
		public void ReadMasterControlPanels()
		{
            // Each MasterControlPanels stream is rewound and handed to the factory, which creates
            // the master panel designer.
            var streams = FileHelper.GetStreamsFromEntry(EntryType.MasterControlPanels, VenueFile, _tableOfContents);
			
			ResolvePanelConflicts (ref streams, EntryType.MasterControlPanels);
			foreach (var stream in streams)
			{
				stream.Seek (0, SeekOrigin.Begin);
				_panelDesignerFactory.CreateMasterPanelDesigner (stream);
			}
		}

		public List<FormStateCollection> ReadOpenedWindows ()
		{
			var xmlStreams = FileHelper.GetStreamsFromEntry (EntryType.OpenedWindows, VenueFile, _tableOfContents);
			// Only the first stream counts: the method returns the window sets parsed from it.
			foreach (var stream in xmlStreams)
			{
                var streamXDoc = XElement.Load(new XmlTextReader(stream));
                return WindowSets.FromXml(streamXDoc);
            }
			
			// When no entry exists, nine empty sets are returned, named "Opened Windows1" to
			// "Opened Windows9".
			var sets = new List<FormStateCollection>();
			for (int i = 1; i <= 9; ++i)
			{
				sets.Add(new FormStateCollection("Opened Windows" + i));
			}
			return sets;
		}

		public void ReadLinks()
		{
		}

        public void ReadVenueModel()
        {
            var modelXml = FileHelper.GetStreamFromEntry(EntryType.VenueModel, VenueFile, _tableOfContents);
            if (modelXml == null)
                return;

            // On Import the DeviceContainerKeys must be replaced with new IDs just like the replacement of GUIDS that happens on DeviceKeys
            if (IsImporting)
            {
                // While importing, device-group GUIDs in the model XML get replaced from the
                // conflict-key map, which can give a new stream to read from.
                if ( _collectionConflictKeys.Count > 0)
                {
                    modelXml = VenueSearchReplace.ReplaceDeviceGroupGuids(modelXml, _collectionConflictKeys);
                }
            }
			
			// The stream is rewound whether or not it was replaced, so the model always reads from
			// the start.
			modelXml.Seek(0, SeekOrigin.Begin);
            var venueModelXmlTextReader = new XmlTextReader(modelXml) { WhitespaceHandling = WhitespaceHandling.None };
            venueModelXmlTextReader.MoveToContent();
            _venueModel.FromXml(venueModelXmlTextReader);

            // Only after the model has placed the devices are the imported ones at the root moved
            // on the surface.
            if (IsImporting)
            {
                RearrangeDevices();
            }
        }

		public void ReadVenueInfoStore ()
		{
			MemoryStream venInfoXml =
				FileHelper.GetStreamFromEntry (EntryType.VenueInfoStore, VenueFile, _tableOfContents);
			if (venInfoXml == null)
				return;
				
			XmlTextReader xmlTextReader = new XmlTextReader (venInfoXml) { WhitespaceHandling = WhitespaceHandling.None };
			xmlTextReader.MoveToContent();
			// The whole element is loaded first and then applied, but only if venue storage
			// exists; otherwise the entry is read and thrown away.
			var venInfoStoreElement = XElement.Load(xmlTextReader);
			if ( TeltaNexApplication.VenueStorage != null )
			{
				TeltaNexApplication.VenueStorage.FromXml(venInfoStoreElement);
			}
		}

		public void ReadImageLibrarian (bool isImport)
		{
			MemoryStream imageXml =
				FileHelper.GetStreamFromEntry (EntryType.ImageLibrarian, VenueFile, _tableOfContents);
			if (imageXml == null)
				return;

			// Integrating is cleared before loading, whether this is a load or an import.
			ImageLibrarian.Instance.Integrating = false;
			// A normal load clears the existing images, while an import adds the file's images to
			// those already in the library.
			if (!isImport)
			{
				ImageLibrarian.Instance.Clear();
			}
				
			XmlTextReader xmlTextReader = new XmlTextReader (imageXml) { WhitespaceHandling = WhitespaceHandling.None };
			xmlTextReader.MoveToContent();
			ImageLibrarian.Instance.FromXml(xmlTextReader);
		}

		public void ReadVenuePreferences (ITimeZoneSettings timeZoneInfo, IFileVersionSettings fileVersionInfo,
			IGeneralVenueOptions generalOptions, Venue.ISelfHealingVenueOptions selfHealingOptions,
			Venue.IAudioVenueOptions audioOptions, IRoomColorSettings roomColorSettings)
		{
			MemoryStream venuePrefXml =
				FileHelper.GetStreamFromEntry (EntryType.VenuePreferences, VenueFile, _tableOfContents);
			if (venuePrefXml == null)
				return;
			
			XmlTextReader xmlTextReader = new XmlTextReader (venuePrefXml) { WhitespaceHandling = WhitespaceHandling.None };
			xmlTextReader.MoveToContent();
			// All are read from the same reader in the order the entry is laid out; the general
			// options are attributes of the VenuePreferences element the reader is on.
			generalOptions.FromXml(xmlTextReader);
			timeZoneInfo.FromXml(xmlTextReader);
			fileVersionInfo.FromXml(xmlTextReader);
			selfHealingOptions.FromXml(xmlTextReader);
			audioOptions.FromXml(xmlTextReader);
			roomColorSettings.FromXml(xmlTextReader);
		}

		public void ReadBLULinkBus (IBLULinkBusManager bluLinkBusManager)
		{
			MemoryStream bluLinkXml =
				FileHelper.GetStreamFromEntry (EntryType.BluLinkData, VenueFile, _tableOfContents);
			if (bluLinkXml == null)
				return;

			XmlTextReader xmlTextReader = new XmlTextReader (bluLinkXml) { WhitespaceHandling = WhitespaceHandling.None };
			xmlTextReader.MoveToContent();
			// The bus manager reads its state from a reader placed on the entry's root element.
			bluLinkBusManager.FromXml(xmlTextReader);
		}

        public void ReadNonHiQnetAVBManager(INonHiQNetAVBTalkerStreamManager nonHiQnetAVBManager)
        {
            MemoryStream nonHiQnetAVBTalkerStreamManager = FileHelper.GetStreamFromEntry(EntryType.NonHiQnetAVBTalkerStreamManager, VenueFile, _tableOfContents);
            if (nonHiQnetAVBTalkerStreamManager == null)
            {
                return;
            }

            XmlTextReader xmlTextReader = new XmlTextReader(nonHiQnetAVBTalkerStreamManager) { WhitespaceHandling = WhitespaceHandling.None };
            xmlTextReader.MoveToContent();
            nonHiQnetAVBManager.FromXml(xmlTextReader);
        }

        public void ReadRoomCombine(ICombinableRoomManager combinableRoomManager, IPartitionManager partitionManager,
                             IRoomConfigManager roomConfigManager, IRoomGroupsToPOMappingStore roomGroupsToPOMappingStore)
        {
        }

        #endregion methods

        /// <summary>
        /// Opens an Audio Architect venue file, and reads and constructs a header
        /// from it.
        /// </summary>
        /// <param name = "venueFileName">String denoting the path of the venue file</param>
        /// <returns>The venue file header</returns>
        private PMVenueFileHeader OpenFileReadVenueFileHeader(string venueFileName)
        {
            // Read-only, with no sharing flags given, so FileStream's default sharing for read
            // access applies while the reader keeps the file open.
            VenueFile = new FileStream(venueFileName, FileMode.Open, FileAccess.Read);
            return PMFileHelper.ReadVenueFileHeader(VenueFile);
        }

        /// <summary>
        /// Constructs the table of contents for the supplied venue file.
        /// 
        /// Note that our implementation requires the FileStream of the venue file already be
        /// open
        /// </summary>
        /// <param name="numEntries">The number of entries in the table of contents</param>
        private void ConstructIndexTable(int numEntries)
        {
            // Each table entry is a fixed 33-byte record, read one after another from the stream
            // position just past the header.
            _tableOfContents = new List<VenueFileEntry>(numEntries);
            for (int i = 0; i < numEntries; i++)
            {
                // A fresh buffer is used for each record, so no entry can end up sharing bytes
                // with another.
                byte[] buffer = new byte[33];
                VenueFile.Read(buffer, 0, buffer.Length);
                VenueFileEntry entry = VenueFileEntry.FromByteArray(buffer);
                _tableOfContents.Add(entry);
            }
        }

		private bool ReadDeviceGroup(INodeCollectionFactory nodeCollectionFactory, XElement element, string name, ref string conflictList, IList<IVenueObject> newCollection)
		{
			// Requires a Scale attribute; files with a version below 2.2 have the value
			// upconverted, using the range given in the call.
			double scale = Safe.ToDouble(element.Attribute("Scale").Value);

			if (_version < 2.2f)
			{
				TeltaNexCommon.UpconvertScale(ref scale, 0.05, 0.5);
			}

			try
			{
                // Auto-compositing stays on while the group is built, and the finally block turns
                // it off again, even on an early return or an exception.
                Caretaker.Instance.IsAutoCompositing = true;

				INodeCollection collection = null;
				VenueCollectionKey containerKey = null;

				var vckElement = element.Element("VenueCollectionKey");
				
				// When the element has a VenueCollectionKey, any collection already registered
				// under that key is found first.
				if ( vckElement != null )
				{
					containerKey = new VenueCollectionKey(vckElement);
					collection = _nodeManager.GetByElementKey( containerKey ) as INodeCollection;
				}

				// Checks whether a rack, array or room with the same key already exists
				var resolvedName = CheckForGroupConflict(element);

				string elementGroupType = null;

				var typeXAtt = element.Attribute("Type");

				if (typeXAtt != null)
				{
					elementGroupType = typeXAtt.Value;
				}

                var gui = _surface as IPMVenueViewModel;
                
				// A Type that parses to a container type other than None creates a fresh
				// collection here; on a key conflict, the message is added to conflictList and
				// false is returned without creating anything.
				var groupType = ConvertNodeCollectionTypeStringToEnum(elementGroupType);
   				if (groupType != DeviceContainerType.None)
				{
					if (!String.IsNullOrEmpty(resolvedName)) 
					{ 
						conflictList += resolvedName;
						return false;
					}

					collection = _nodeCollectionFactory.Create(groupType, name, containerKey);
					collection.FromXml(element);
                    if (gui != null)
                        gui.AddElementFromStream(collection);
				}

				// A Room with a RoomType that parses is created through the venue model, and the
				// element's name and key attributes are then rewritten to those of the new
				// collection.
				if ((!String.IsNullOrEmpty(elementGroupType)) && elementGroupType.Equals("Room"))
				{
					var roomTypeXAtt = element.Attribute("RoomType");
					if (roomTypeXAtt != null)
					{
						RoomTypes roomType;
						if (Enum.TryParse(roomTypeXAtt.Value, out roomType))
						{
						    collection = _venueModel.Create(roomType, containerKey); 
						    collection.FromXml(element);
						    if (gui != null)
						        gui.AddElementFromStream(collection);
						    UpdateDeviceGroupNameAndKey(element, collection, containerKey, collection.Name);
						}
					}
				}

                // Whichever collection was found or created, its view object goes into
                // newCollection, so a collection that already existed is added to the list as
                // well.
                if (gui != null && collection != null)
                {
                    IVenueObject venueObject = gui.Find(collection.Key);
					// A null is added when the surface has no object for the key.
					newCollection.Add(venueObject);
                    // !!! WARNING !!!  Reposition() cannot be called from the Venue Model because it 
                    // calls WPFGlobalsSingleton.ActualSurfaceWidth and WPFGlobalsSingleton.ActualSurfaceHeight with wrong values 
					if (IsImporting) VenueElementLocation.RepositionVenueObject(gui, venueObject);
                }
			}
			finally
			{
                Caretaker.Instance.IsAutoCompositing = false;
			}
			return true;
		}

		/// <summary>
		/// A string that parses as an enum value is returned, and the assertion expects it to be
		/// something other than None; a string that doesn't parse but contains
		/// "StackableSpeakerContainer" maps to that type, for example
		/// "StackableSpeakerContainerLarge"; anything else maps to None.
		/// </summary>
		private DeviceContainerType ConvertNodeCollectionTypeStringToEnum(string groupType)
		{
			DeviceContainerType dct;
			if (Enum.TryParse(groupType, out dct))
			{
				TelnetLog.Assert(dct != DeviceContainerType.None);
				return dct;
			}
			if (groupType.Contains("StackableSpeakerContainer")) return DeviceContainerType.StackableSpeakerContainer;
			return DeviceContainerType.None;
		}

		/// <summary>
		/// Changes the element in place, setting CompositeGuid, Name and the VenueCollectionKey
		/// Value to the collection's key and the given name, and returns that same element.
		/// </summary>
		XElement UpdateDeviceGroupNameAndKey(XElement element, INodeCollection collection, VenueCollectionKey containerKey, string newName)
		{
			element.SetAttributeValue("CompositeGuid", collection.Key.ToXmlAttributeString());
			element.SetAttributeValue("Name", newName);
			element.Element("VenueCollectionKey").SetAttributeValue("Value", collection.Key.ToXmlAttributeString());

			return element;
		}

		private void ResolveDeviceConflicts(ref List<MemoryStream> streams)
		{
		}
		
		private void ResolvePanelConflicts (ref List<MemoryStream> streams, EntryType type)
		{
		}

		/// <summary>
		/// Returns a message that starts with a newline when a Rack, Array or Room with the
		/// element's collection key is already registered, for example "\nA rack with ID 5 already
		/// exists.", and an empty string otherwise.
		/// </summary>
		private string CheckForGroupConflict(XElement element)
        {
			var typeAtt = element.Attribute("Type");

			// Other types, and elements with no Type, never count as conflicts.
			if (typeAtt != null && (typeAtt.Value == "Rack" || typeAtt.Value == "Array" || typeAtt.Value == "Room"))
			{
				var vckElement = element.Element("VenueCollectionKey");
				VenueCollectionKey vck = new VenueCollectionKey(vckElement);

				if (!typeAtt.Value.Equals("Room"))
				{
					// Racks and arrays need a numeric ID attribute; the ID only appears in the
					// message, and the conflict itself is decided by the key.
					ushort address = Convert.ToUInt16(element.Attribute("ID").Value);

					if (typeAtt.Value == "Rack" && _nodeManager.GetByElementKey(vck) != null)
                        return ("\nA rack with ID " + address + " already exists.");

					if (typeAtt.Value == "Array" && _nodeManager.GetByElementKey(vck) != null)
                        return ("\nAn array with ID " + address + " already exists.");
				}
				else if (typeAtt.Value == "Room" && _nodeManager.GetByElementKey(vck) != null)
				{
                    var mynewName = element.Attribute("Name").Value;
                    return "\nAn Room with Room Name " + mynewName + " already exists.";
				}
			}
            return String.Empty;
        }

        /// <summary>
        /// Repositions imported devices whose parent is the node manager's root; devices inside a
        /// container, or with no parent yet, are left where they are.
        /// </summary>
        private void RearrangeDevices()
        {
			// Does nothing unless the surface implements ISurface.
			if ( !(_surface is ISurface) ) return;
				
			foreach ( IVenueObject gui in _importedDeviceList )
			{
				var deviceVM = (IDeviceViewModel)gui;
				var parent = deviceVM.Model.Parent;
				
				if ( parent == null )
				{
					// It is asigned to the root later
				}
				else if (parent is INodeCollection && parent.Equals(_nodeManager.Root))
				{
					VenueElementLocation.RepositionVenueObject(_surface as ISurface, deviceVM);
				}
			}
		}

        /// <summary>
        /// Reads the BasicPresetManager entry, which holds a Presets root with exactly one child,
        /// and resets the preset view model's venue writer from that child.
        /// </summary>
        internal void ReadPresets(IPresetConfigurationViewModel presetVM)
		{
			MemoryStream xml = FileHelper.GetStreamFromEntry (EntryType.BasicPresetManager, VenueFile, _tableOfContents);

			if (xml == null)
			{
				return;
			}

            // The CanvasViewModel is going to send why we are getting this event and the ResetFromXML will cause it all be sent again with unintended consequences
            using (new SuspendAction(SuspendAction.SuspendActionType.WindowControlManagerMessages))
            {
			
                // Built inside the suspend scope, so the reset doesn't trigger
                // window-control-manager messages again.
                XmlTextReader reader = new XmlTextReader (xml) { WhitespaceHandling = WhitespaceHandling.None };
                reader.MoveToContent ();
                XElement xe = XNode.ReadFrom(reader) as XElement;
                Foundation.TelnetLog.Assert(xe.Name.LocalName == "Presets");
                var presets = xe.Elements();
                Foundation.TelnetLog.Assert(presets.Count() == 1);

                ((Foundation.Interfaces.IHavePresetsXMLWriters)presetVM).VenueXMLWriter.ResetFromXElement(presets.ElementAt(0));
            }
		}
		
		

		/// <summary>
		/// Expects a VenueNode root with exactly one child, and resets the function state variable
		/// factory from it; the assertions check that shape but don't stop the reset.
		/// </summary>
		internal void ReadVenueNode(IFunctionStateVariableFactory fsvFactory)
		{
			MemoryStream xml = FileHelper.GetStreamFromEntry (EntryType.VenueNode, VenueFile, _tableOfContents);
			if (xml == null)
			{
				return;
			}

			XmlTextReader xmlTextReader = new XmlTextReader (xml) { WhitespaceHandling = WhitespaceHandling.None };
			xmlTextReader.MoveToContent ();
			XElement xe = XNode.ReadFrom(xmlTextReader) as XElement;
			Foundation.TelnetLog.Assert(xe != null && xe.Name.LocalName == "VenueNode");
			
			var children = xe.Elements();

			Foundation.TelnetLog.Assert(children.Count() == 1);

			fsvFactory.ResetFromXml(children.ElementAt(0));
		}

		/// <summary>
		/// Expects a CrownFsvStore root, and resets the store only when there is exactly one child;
		/// with no child, the store keeps its current contents.
		/// </summary>
		internal void ReadCrownFsvStore(ICrownFunctionSVStore crownFsvStore)
		{
			MemoryStream xml =
				FileHelper.GetStreamFromEntry (EntryType.CrownFsvStore, VenueFile, _tableOfContents);
			if (xml == null)
			{
				return;
			}
			
			XmlTextReader xmlTextReader = new XmlTextReader (xml) { WhitespaceHandling = WhitespaceHandling.None };
			xmlTextReader.MoveToContent ();
			XElement xe = XNode.ReadFrom(xmlTextReader) as XElement;
			Foundation.TelnetLog.Assert (xe != null && xe.Name.LocalName == "CrownFsvStore");

			var children = xe.Elements();

			// This was changed to allow the new check for no amp version
			// because users will not be allowed to clear the new crown fsv store
			if (children.Count() == 1)
			{
				crownFsvStore.ResetFromXml(children.ElementAt(0));
			}
		}
		
		internal void ReadAVBStreams()
		{
			MemoryStream xml = FileHelper.GetStreamFromEntry (EntryType.AVBStreams, VenueFile, _tableOfContents);
			if (xml == null) 
				return;
		
			// The stream is rewound, and an empty entry returns before any parsing.
			xml.Seek (0, SeekOrigin.Begin);
			if (xml.Length <= 0) 
				return;
			
			XElement streamXml = XElement.Load (new XmlTextReader (xml));
			
			// A root with a different name, or one without children, is ignored.
			if (streamXml.Name != "AVBStreams" || !streamXml.HasElements) 
				return;

			int talkerStreamCount;
			// NumStreams sets the loop count, and a value that doesn't parse leaves it at 0, so
			// nothing is applied.
			int.TryParse(streamXml.Element("NumStreams").Value, out talkerStreamCount);
			var streamIDs = streamXml.Descendants("StreamIDWithType").ToList();
			var talkerStreams = streamXml.Descendants("TalkerStream").ToList();
			
			var allTalkers = EthernetAVUtilities.GetAllConfiguredHiQNetTalkers();

			// The i-th StreamIDWithType pairs with the i-th TalkerStream, so both lists are
			// expected to be in the same order and to have at least NumStreams items each.
			for (int i = 0; i < talkerStreamCount; i++)
			{
                var id = streamIDs[i].Value;
    
                // Only talkers that are already configured, non-null and in Direct mode take their
                // saved stream state; all other ids are skipped.
                if (!allTalkers.ContainsKey(id)) 
                    continue;
				    
				var tS = allTalkers[id];

				if (tS == null || tS.StreamMode != AvbStreamMode.Direct) 
					continue;
				    
				tS.FromXml(talkerStreams[i]);
				
                EthernetAVUtilities.UpdateMappedListenerStreams(tS, null);
			}

			// Listener devices are updated once, after every talker has been applied.
			EthernetAVUtilities.UpdateListenerDevices(null);
		}
		
		/// <summary>
		/// The RackTemplates root element is loaded as a whole and handed to the template manager.
		/// </summary>
		public void ReadRackTemplates ()
		{
			MemoryStream rackTemplateXml =
				FileHelper.GetStreamFromEntry (EntryType.RackTemplates, VenueFile, _tableOfContents);
			if (rackTemplateXml == null)
				return;
				
			XmlTextReader xmlTextReader = new XmlTextReader (rackTemplateXml);
			xmlTextReader.MoveToContent();
			XElement xe = XNode.ReadFrom(xmlTextReader) as XElement;
			RackTemplateManager.Instance.FromXml (xe);
		}
		
		/// <summary>
		/// Restores the generic speaker lists and then announces it, so that subscribers respond
		/// only once the lists are loaded.
		/// </summary>
		public void ReadGenericSpeakerManager()
		{
			MemoryStream xml =
				FileHelper.GetStreamFromEntry (EntryType.GenericSpeakerLists, VenueFile, _tableOfContents);
			if (xml == null) return;
			
			XmlTextReader xmlTextReader = new XmlTextReader (xml);
			xmlTextReader.MoveToContent();
			XElement xe = XNode.ReadFrom(xmlTextReader) as XElement;

			_genericSpeakerManager.FromXml(xe);
			_events.Publish(new Foundation.Events.PMGenericSpeakersLoaded(), null);
		}
		
        /// <summary>
        /// Each BandpasHelperData stream is loaded and passed to BandpassHelper to build its
        /// associations.
        /// </summary>
        public bool ReadBandpassAssocations()
        {
            var xml = FileHelper.GetStreamsFromEntry(EntryType.BandpasHelperData, VenueFile, _tableOfContents);
            foreach (var stream in xml)
            {
                XElement info;
                try
                {
                    info = XElement.Load(new XmlTextReader(stream));
                }
                catch (XmlException)
                {
                    // The first malformed stream returns false, and associations from the streams
                    // before it stay in place.
                    return false;
                }

                // This will put the translation into the BandpassHelper translation DB.
                // This done it the venue file manager because the App needs to load the DB whether it is
                // a venue or not and the DB class should remain cross-platform.
                BandpassHelper.DeSerializeAndMakeAssociations(info);
            }
            // Also returns true when the file has no such entries.
            return true;
        }
    }
	
}
