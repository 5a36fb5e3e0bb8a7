/*
 * Holds the shell's single preferences object and keeps it in step with an XML file under the
 * common application data folder, plus a separate proxy list file. The constructor first decides
 * whether a node address must be negotiated, then loads the file; a failed load triggers a save of
 * the current values and a second load that also applies network defaults. Named mutexes serialize
 * each file's reads and writes, and a save releases the proxy mutex before taking the preferences
 * mutex, so it never holds both at once. DisableNetworking and EnableNetworking remember and
 * restore the network state and the start permission between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELTANEX.VALRIBEX.Storage;
using Foundation.Interfaces;
using Utilities;
using System.IO;
using EventLog;
using Foundation;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections;
using TELTANEX.VALRIBEX.Networking;
using System.Text;

namespace PMShell
{
  internal class PMPreferencesContainer : IPMSupportOptions
  {
    /// <summary>
    /// Names of system-wide mutexes; every process opening a mutex with the same name shares it, so
    /// instances serialize access to the preferences file and to the proxy file separately.
    /// </summary>
    private const string TELTANEX_PREF_ACCESS = @"TELTANEX_PreferencesAccess";
    private const string TELTANEX_PROXY_ACCESS = @"TELTANEX_ProxyConnectionsAccess";

    #region Private Members

    private readonly IPMPreferences _preferences;
    private INetworkPreferences _networkPrefs;
    private bool _negotiateNodeAddress;
    private bool _okToStartNetworking;
    /// <summary>
    /// _saveNWActiveState records that the network was running when it was stopped here, so
    /// EnableNetworking can start it again; _saveOkToStartNetworking holds the start permission
    /// that DisableNetworking clears.
    /// </summary>
    private bool _saveNWActiveState;
    private bool _saveOkToStartNetworking;
    private bool _networkDisabled;
    /// <summary>
    /// Handle returned by the startup check; it stays in this field for the container's lifetime
    /// unless the constructor disposes it.
    /// </summary>
    IDisposable _firstPM;

    #endregion

    #region Constructor
    /// <summary>
    /// okToStartNetworking gates ordinary address negotiation in GetAppHiQnetAddress; the forced
    /// negotiation set up below runs whatever its value.
    /// </summary>
    public PMPreferencesContainer(IPMPreferences preferences, bool okToStartNetworking)
    {
      GuardClause.Confirm("PMPreferencesContainer", preferences);
      _preferences = preferences;
      _okToStartNetworking = okToStartNetworking;
				bool firstPM;
				// The first instance keeps its mutex and its saved node address; an instance started
				// beside it lets the mutex go and negotiates an address of its own.
				_firstPM = StartupPreamble.IsOtherAppRunning( out firstPM, TeltaNexApplication.AppName );
				if (firstPM == true)
				{
					_firstPM.Dispose();
					// Set before the call so GetAppHiQnetAddress takes its forced branch, which
					// zeroes the address, makes a new GUID and negotiates; the flag is cleared
					// there, so the later call from LoadPreferences does not negotiate again once
					// an address is held.
					NegotiateNodeAddress = true;
					GetAppHiQnetAddress();
				}

      // The event log reads the log settings that loading fills in place (SavePreferences reads
      // them back too, so they are set before a first save).
      TeltaNexLog.Preferences = _preferences.LogPrefs;

      // Trace on a first run with no file anywhere: opening the file throws FileNotFoundException,
      // the load returns false, SavePreferences writes the in-memory values, and the reload passes
      // true so GoOnlineCheckedInfo is set and "All Adapters" is added to EthernetInfo. If the
      // save also fails, the instance keeps its in-memory values.
      bool success = LoadPreferences(false);
      if (success == false)
      {
        // Try to save it
        if (SavePreferences() == true)
        {
            success = LoadPreferences(true);
        }
      }

      // Published whether or not loading succeeded.
      TeltaNexApplication.PMPreferences = preferences;
    }


    public void Start()
    {

    }
    #endregion

    /// <summary>
    /// Persists the current preferences; the boolean result of the save is discarded here.
    /// </summary>
    public void Stop()
    {
      SavePreferences();
    }

    /// <summary>
    /// Prefs and PMPrefs return the same instance.
    /// </summary>
    public IPreferences Prefs
    {
      get { return _preferences; }
    }

    #region IPMSupportOptions Members

    public IPMPreferences PMPrefs
    {
      get { return _preferences; }
    }

    /// <summary>
    /// Null until a load succeeds and InitNetworkPreferences runs; afterwards it is the same object
    /// as PMPrefs.
    /// </summary>
    public INetworkPreferences NetworkPrefs
    {
      get { return _networkPrefs; }
    }
    
    public bool OkToStartNetworking
    {
      get
      {
        return _okToStartNetworking;
      }
    }

    public bool NetworkDisabled
    {
      get 
      {
         return _networkDisabled;
      }
      // Setting this directly changes only the flag; it neither stops the network nor saves or
      // restores the start permission as DisableNetworking and EnableNetworking do.
      set { _networkDisabled = value; }
    }

    public bool NegotiateNodeAddress
    {
      get { return _negotiateNodeAddress; }
      set { _negotiateNodeAddress = value; }
    }

    /// <summary>
    /// Returns true only when the file was read and copied in; false on a missing file, on any read
    /// or parse error, or when the mutex could not be taken. initNetworkPrefDefaults is passed
    /// through to InitNetworkPreferences.
    /// </summary>
    public bool LoadPreferences(bool initNetworkPrefDefaults)
    {
      FileStream fileStr = null;

      try
      {
        // Blocks until no other holder of the named mutex is reading or writing the preferences
        // file; it is released and disposed in the finally below.
        Mutex accessPrefFile = new Mutex(false, TELTANEX_PREF_ACCESS);
        accessPrefFile.WaitOne();

          try { 
            string appPrefFile;
            string appPrefDir = Application.CommonAppDataPath;
            // Captured before the file overwrites it: when the constructor has just negotiated an
            // address, Copy would replace it with the saved value, so a nonzero capture is written
            // back after the copy. With 0 captured, the file's address is kept.
            ushort hiQnetAddress = _preferences.AppIQNetAddrInfo;
            appPrefFile = Path.Combine(appPrefDir, TeltaNexApplication.GetAppPreferencesFileName);

           


            //look for useable preferences and copy to this app
            if (File.Exists(appPrefFile) == false)
            {
              // Reached only when this folder has no preferences file; a file from a sibling
              // version folder is copied in before the open below.
              TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.medium, DateTime.Now, "New data directory", "Creating " + Application.CommonAppDataPath);
              if (Directory.Exists(Application.CommonAppDataPath) == false)
              {
                Directory.CreateDirectory(Application.CommonAppDataPath);
                if (FileHelper.GrantFullAccess(Application.CommonAppDataPath, FileOrDirectory.Directory) == false)
                {
                  TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.high, DateTime.Now, "Permissions", "Failed to grant all access to " + Application.CommonAppDataPath);
                }
              }

              // new app data dir:
              string[] dirs = Directory.GetDirectories(Application.CommonAppDataPath + @"\..\");

              // sort them to find the most recent version with data
              ArrayList sortedDirs = new ArrayList();
              // Subfolders of this data folder's parent, this one included, are gathered for
              // sorting by VersionComparer.
              foreach (string dir in dirs)
              {
                sortedDirs.Add(dir);
              }
              sortedDirs.Sort(new VersionComparer());

              string bestDataDir = string.Empty;
              // Every match overwrites bestDataDir, so the last folder in VersionComparer's order
              // that holds a preferences file wins: for folders A, B, C where only A and B hold
              // the file, B's file is used. The variable holds a file path, not a folder.
              foreach (string dir in sortedDirs)
              {
                string possibleDataFile = Path.Combine(dir, TeltaNexApplication.GetAppPreferencesFileName);
                if (File.Exists(possibleDataFile))
                {
                  bestDataDir = possibleDataFile;
                }
              }

              // Only copy if data dir is nonempty
              if (string.IsNullOrEmpty(bestDataDir) == false)
              {
                // Copied to this folder's path so the open below finds it; with no match nothing
                // is copied and the open throws FileNotFoundException.
                FileHelper.CopyFileFromPreviousVersion(bestDataDir, appPrefFile);
              }
            }

            // Deserializes the concrete PMPreferences type, then copies its values into the
            // existing instance rather than replacing it, so holders of _preferences keep the same
            // reference.
            XmlSerializer xmlserializer = new XmlSerializer(typeof(PMPreferences), new Type[] { });
            fileStr = new FileStream(appPrefFile, FileMode.Open, FileAccess.ReadWrite);
            IPMPreferences prefManager = (IPMPreferences)xmlserializer.Deserialize(fileStr);

            _preferences.Copy(prefManager);

            if (hiQnetAddress != 0)
              _preferences.AppIQNetAddrInfo = hiQnetAddress;
          

           

            // Message boxes for log output are on only above level 3: a DiagnosticsLevel of 4
            // enables them, 3 does not.
            TeltaNexLog.MsgBoxOut = _preferences.LogPrefs.DiagnosticsLevel > 3;

            // Runs after the copy so listener detection, address negotiation and defaults act on
            // the loaded values.
            InitNetworkPreferences(initNetworkPrefDefaults);

            _networkPrefs = _preferences;

            QBandwidthConversion.ConvertQtoBandwidth = Prefs.ConvertQtoBandwidth;

            return true;
 
          }
          catch (FileNotFoundException)
          {
            TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.medium, DateTime.Now, "LoadPreferences", "Creating new preferences file.");
            return false;
            //It's ok, we just don't have a preferences file.  Could happen if this
            //is the first time this app has run on this machine.
          }
          catch (Exception ex)
          {
            // Any other failure, such as malformed XML, is reported and logged as fatal, and the
            // constructor then takes its save-and-reload path.
            ExceptionTracker.Send(ex);
            TeltaNexLog.Log(0, logType.fatal, logCategory.software, logPriority.critical,
                DateTime.Now, "Loading Preference File", ex.Message);
             return false;
          }
          finally
          {
            if (fileStr != null)
            {
              // The stream is closed before the mutex is released, so the next holder never finds
              // the file still open by this instance.
              fileStr.Close();
            }
            accessPrefFile.ReleaseMutex();
            accessPrefFile.Dispose();
          }
      }
      catch {
        // Reached when the mutex cannot be created or waited on, or when the finally itself
        // throws.
        return false;
      }
    }

    public bool ResetPreferences()
    {
      // Defaults are copied into the same instance, so everyone holding it sees them.
      _preferences.Copy(new PMPreferences());
      return SavePreferences();
    }

    /// <summary>
    /// Writes proxies, static routes and then the preferences XML. Returns true once the XML is
    /// written, even if granting access afterwards fails; false if serializing or any earlier step
    /// throws.
    /// </summary>
    public bool SavePreferences()
    {
      try
      {
        // The log's current warning settings are copied back first so the saved file reflects
        // changes made through TeltaNexLog.
        _preferences.LogPrefs.WarningPrefs = TeltaNexLog.Preferences.WarningPrefs;

        //This was done to avoid SaveToDisk analysis in the case of an empty list.
        if (_preferences.ProxyInfo != null)
        {
          // Takes and releases the proxy mutex before the preferences mutex is taken below, so
          // this method never holds both at once.
          WriteProxyConnectionsToDisk();
        }

        //This was done to avoid SaveToDisk analysis in the case of an empty list, this might not be appropriate for this case.
        if (_preferences.StaticRoutes != null)
        {
          StaticRouteCollection.GetInstance().WriteStaticRoutesToDisk(_preferences.StaticRoutes.ToList(), null);
        }

        TextWriter fileStream = null;
        Mutex accessPrefFile = new Mutex(false, TELTANEX_PREF_ACCESS);
        accessPrefFile.WaitOne();
          //put the filestream inside a try block because Serializer may throw an exception when storing invalid data type.
          try
          {
            XmlSerializer xmlserializer = new XmlSerializer(typeof(PMPreferences), new Type[] { });
            string filename;
            filename = Path.Combine(Application.CommonAppDataPath, TeltaNexApplication.GetAppPreferencesFileName);
            // A StreamWriter on a path creates or truncates the file, so each save replaces the
            // whole previous contents.
            fileStream = new StreamWriter(filename);
            xmlserializer.Serialize(fileStream, _preferences);

            // Closed here before granting access so the file is flushed; the finally covers the
            // case where serialization throws first.
            fileStream.Close();

            if (FileHelper.GrantFullAccess(filename, FileOrDirectory.File) ==false)
            {
              TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.high, DateTime.Now, "Permissions", "Failed to grant all access to " + filename);
            }

            return true;
          }
          catch (Exception e)
          {
            ExceptionTracker.Send(e);
            TeltaNexLog.Log(0, logType.error, logCategory.software, logPriority.high, DateTime.Now, "Error Saving Preferences", e.ToString());
            return false;
          }
          finally
          {
            if (fileStream != null)
            {
              fileStream.Close();
            }
            accessPrefFile.ReleaseMutex();
            accessPrefFile.Dispose();
          }
      }
      catch
      {
        return false;
      }
    }


    /// <summary>
    /// Get proxy string from a file in the Proxies folder.
    /// </summary>
    public List<IProxyInfo> ReadProxiesFromDisk()
    {
      // Counts only active entries that were actually added; it feeds only the log message below.
      int count = 0;
      string filename = TeltaNexApplication.ProxyConnectionsFilePath;
      List<IProxyInfo> proxies = new List<IProxyInfo>();

      // A missing file returns the empty list without taking the mutex or logging.
      if (File.Exists(filename))
      {
        try
        {
          Mutex accessToProxies = new Mutex(false, TELTANEX_PROXY_ACCESS);
          // Shares its mutex name with WriteProxyConnectionsToDisk, so a read never overlaps a
          // rewrite in this or another process.
          accessToProxies.WaitOne();
          try
          {
            try
            {
              // Open the text file using a stream reader.
              using (StreamReader sr = new StreamReader(filename))
              {
                string readLine;
                while ((readLine = sr.ReadLine()) != null)
                {
                  readLine.Trim();
                  // lines can start without the need for trimming
                  if (readLine.StartsWith(";"))
                  {
                    continue;  // Comment mark
                  }
                  else
                  {
                    // Split(null) splits on any whitespace character; consecutive spaces give
                    // empty tokens, so "host  1" yields "host", "" and "1", and the entry reads as
                    // inactive.
                    string[] split = readLine.Split(null);
                    if (split.Length >= 2)
                    {
                      string ipAddress = split[0];
                      // Only the exact token "1" means active; "0", "true" or "yes" all give an
                      // inactive entry.
                      bool isActive = split[1] == "1";
                      //prevent duplicate entries
                      if (!proxies.Any<IProxyInfo>(x => x.IPAddressWithPort.Equals(ipAddress)))
                      {
                        // Duplicates are matched by exact string against IPAddressWithPort of
                        // entries already added, so the first line for an address wins and later
                        // ones, active or not, are ignored.
                        proxies.Add(new ProxyInfo(split[0], isActive));
                        if (isActive)
                        {
                          count++;
                        }
                      }
                    }
                  }
                }
              }
            }
            catch (Exception ex)
            {
              // A read error mid-file keeps the entries parsed so far; they are still returned.
              ExceptionTracker.Send(ex);
              TeltaNexLog.Log(0, logType.error, logCategory.software, logPriority.medium, DateTime.Now, "ProxyConnections", ex.ToString());
            }
          }
          finally
          {
            accessToProxies.ReleaseMutex();
            accessToProxies.Dispose();
          }//end of locking section
          TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.medium, DateTime.Now,
            "ProxyConnections", "Active rows read from file: " + count + Environment.NewLine + "Filename: " + filename);
        }
        catch { }
      }
      return proxies;
    }

    /// <summary>
    /// parse the Proxy connections from a file in the Proxies folder.
    /// </summary>
    public void LoadProxiesFromDisk()
    {
      int count = 0;
      string filename = TeltaNexApplication.ProxyConnectionsFilePath;
      // Built fresh and assigned to _preferences.ProxyInfo at the end in every case, so a missing
      // file or a read error replaces any previous list with an empty or partial one.
      List<IProxyInfo> proxies = new List<IProxyInfo>();


      try
      {
        // Same line format and duplicate rule as ReadProxiesFromDisk, but the file is read without
        // taking the proxy mutex.
        if (File.Exists(filename))
        {
          using (StreamReader sr = new StreamReader(filename))
          {
            string readLine;
            while ((readLine = sr.ReadLine()) != null)
            {
              // lines can start without the need for trimming
              readLine.Trim();
              if (readLine.StartsWith(";"))
              {
                continue;  // Comment mark
              }
              else
              {
                string[] split = readLine.Split(null);
                if (split.Length >= 2)
                {
                  string ipAddress = split[0];
                  bool isActive = split[1] == "1";

                  //prevent duplicate entries
                  if (!proxies.Any<IProxyInfo>(x => x.IPAddressWithPort.Equals(ipAddress)))
                  {
                    proxies.Add(new ProxyInfo(split[0], isActive));
                    if (isActive)
                    {
                      count++;
                    }
                  }
                }
              }
            }
          }
        }//end if FileExists

      }
      catch (FileNotFoundException)
      {
        //nothing to worry about, we don't have to have a proxy connections file.
      }
      catch (Exception ex)
      {
        ExceptionTracker.Send(ex);
        TeltaNexLog.Log(0, logType.error, logCategory.software, logPriority.medium, DateTime.Now, "ProxyConnections", ex.ToString());
      }
      // Logged even when no file exists, with a count of 0.
      TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.medium, DateTime.Now,
        "ProxyConnections", "Active rows read from file: " + count + Environment.NewLine + "Filename: " + filename);


      _preferences.ProxyInfo = proxies;

    }


    /// <summary>
    /// Rewrites the proxy file from _preferences.ProxyInfo under the proxy mutex. Every exception
    /// is logged or swallowed, so callers get no failure signal; a null ProxyInfo throws inside and
    /// is logged, and SavePreferences calls this only when ProxyInfo is not null.
    /// </summary>
    public void WriteProxyConnectionsToDisk()
    {
      try
      {

          Mutex accessToProxies = new Mutex(false, TELTANEX_PROXY_ACCESS);
          accessToProxies.WaitOne();
          try
          {
            try
            {
              if (!Directory.Exists(TeltaNexApplication.NetworkingFolderPath))
              {
                Directory.CreateDirectory(TeltaNexApplication.NetworkingFolderPath);
              }

              if (FileHelper.GrantFullAccess(TeltaNexApplication.NetworkingFolderPath, FileOrDirectory.Directory) == false)
              {
                TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.high, DateTime.Now, "Permissions", "Failed to grant all access to " + TeltaNexApplication.NetworkingFolderPath);
              }

              // The old file is deleted only when granting access to it succeeded; otherwise it
              // stays and is overwritten below if there is anything to write.
              if (File.Exists(TeltaNexApplication.ProxyConnectionsFilePath))
              {
                if (FileHelper.GrantFullAccess(TeltaNexApplication.ProxyConnectionsFilePath, FileOrDirectory.File) == false)
                {
                  TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.high, DateTime.Now, "Permissions", "Failed to grant all access to " + TeltaNexApplication.ProxyConnectionsFilePath);
                }
                else
                {
                  try
                  {
                    File.Delete(TeltaNexApplication.ProxyConnectionsFilePath);
                  }
                  catch
                  {
                    //This error is corrected by overwriting the selected file.
                    //No need to send to customer issue log.
                  }
                }
              }


              // With an empty list nothing is written: a file deleted above stays gone, and a file
              // that could not be deleted keeps its old contents.
              if (_preferences.ProxyInfo.Count != 0)
              {
                StringBuilder contentsToWriteToFile = new StringBuilder();
                foreach (IProxyInfo info in _preferences.ProxyInfo)
                {
                  // Writes the format ReadProxiesFromDisk parses: the address, a space, then 1 or
                  // 0 from Convert.ToUInt16 of IsActive, as in "host:port 1".
                  contentsToWriteToFile.AppendFormat("{0} {1}",
                    info.IPAddressWithPort, Convert.ToUInt16(info.IsActive).ToString()
                    );
                  contentsToWriteToFile.AppendLine();
                }

                // Trim drops the final line break, so the file ends on the last entry.
                File.WriteAllText(TeltaNexApplication.ProxyConnectionsFilePath,
                          contentsToWriteToFile.ToString().Trim());

                FileHelper.GrantFullAccess(TeltaNexApplication.ProxyConnectionsFilePath, FileOrDirectory.File);
              }
            }
            catch (Exception ex)
            {
              ExceptionTracker.Send(ex);
              TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.critical, DateTime.Now,
                      "ProxyConnections", "Could not save proxy connections to file on disk " + Environment.NewLine + ex.ToString());
            }
          }
          finally
          {
            accessToProxies.ReleaseMutex();
            accessToProxies.Dispose();
          }//end lock
     }
      catch { }
    }
    #endregion

    #region Private Methods
    
    /// <summary>
    /// Stops a running network and sets the flag EnableNetworking uses to start it again; a network
    /// that is already stopped is left alone and the flag is unchanged.
    /// </summary>
    public void NetworkConfigChanged(object sender)
    {
      NodeCollectionManager nodeMgr = NodeCollectionManager.Instance;
      
      if (nodeMgr.IsNetworkActive())
      {
        nodeMgr.StopNetwork();
        _saveNWActiveState = true;
      }
    }

    /// <summary>
    /// Does nothing if already disabled, so a second call cannot overwrite the saved state with the
    /// already-stopped one. Clearing _okToStartNetworking also makes GetAppHiQnetAddress skip
    /// ordinary negotiation while disabled.
    /// </summary>
    public void DisableNetworking()
    {
      if (_networkDisabled == false)
      {
         _networkDisabled = true;
         _saveNWActiveState = NodeCollectionManager.Instance.IsNetworkActive();
         if (_saveNWActiveState == true)
            NodeCollectionManager.Instance.StopNetwork();

         _saveOkToStartNetworking = _okToStartNetworking;
         _okToStartNetworking = false;
      }
    }

    /// <summary>
    /// Restores the start permission only after a disable. The restart depends on
    /// _saveNWActiveState alone, which is not cleared here, so a later call starts a stopped
    /// network again; it goes back to false only when DisableNetworking finds the network down.
    /// </summary>
    public void EnableNetworking()
    {
       if (_networkDisabled == true)
       {
         _networkDisabled = false;
         _okToStartNetworking = _saveOkToStartNetworking;
       }

       if (_saveNWActiveState == true)
       {
         if (NodeCollectionManager.Instance.IsNetworkActive() == false)
         {
           NodeCollectionManager.Instance.StartNetwork();
         }
       }

    }

    public bool NetworkingCurrentlyDisabled
    {
      get { return NetworkDisabled; }
    }

    /// <summary>
    /// Called from LoadPreferences after the file's values have been copied in.
    /// </summary>
    private void InitNetworkPreferences(bool initNetworkPrefDefaults)
    {
      // If Listener is running, switch us on it
      if (_preferences.UseHiQnetListener == false && IsHiQnetListenerRunning() == true)
      {
        // A running listener process turns UseHiQnetListener on, and the address negotiator below
        // is built with that setting; a setting that is already true is never turned off here.
        _preferences.UseHiQnetListener = true;
        TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.medium, DateTime.Now, "InitNetworkPreferences", "HiQnetListener is running. Changing preferences to use it.");
      }

      // Negotiate our node address or fetch old address
      GetAppHiQnetAddress();

      // Defaults are applied only on the constructor's reload after a first save.
      if (initNetworkPrefDefaults == true)
      {
        _preferences.GoOnlineCheckedInfo = true;
        _preferences.EthernetInfo.Add("All Adapters");
      }
       
      _networkPrefs = _preferences;
    }

    private bool IsHiQnetListenerRunning()
    {
      try
      {
        // Any process with this name counts as a running listener.
        Process[] processes = Process.GetProcessesByName("HiQnetListener");
        return processes != null && processes.Length > 0;
      }
      catch (Exception ex)
      {
        TeltaNexLog.Log(0, logType.error, logCategory.software, logPriority.high, DateTime.Now,
          "IsHiQnetListenerRunning", "GetProcessByName() threw " + ex.ToString());
        return false;
      }
    }

    /// <summary>
    /// Returns false without negotiating when an address is already set or networking may not
    /// start. A forced negotiation (a second instance) clears the address and makes a new GUID,
    /// and runs only once.
    /// </summary>
    public bool GetAppHiQnetAddress()
    {
      // Forced path: it skips the early-return check, so it negotiates even when
      // _okToStartNetworking is false, and zeroes the address so the loop below runs.
      if (NegotiateNodeAddress == true)
      {
        NegotiateNodeAddress = false; //do this only once, can't negotiate two on same system
        _preferences.AppIQNetAddrInfo = 0; //make sure it's 0
        _preferences.AppGuid = Guid.NewGuid();

        TeltaNexLog.Log(0, logType.discrepancy, logCategory.software, logPriority.medium, DateTime.Now, "Sharing Networking", "Only Ethernet Devices will show up in this " + TeltaNexStrings.APP_NAME + " instance.");
      }
	  else if (_preferences.AppIQNetAddrInfo != 0 || _okToStartNetworking == false)
      {
        // Ordinary path: a nonzero saved address is kept, and with networking not allowed nothing
        // is negotiated; this is the only false result.
        return false;
      }

			// Negotiate a unique IQNet address for the app
			AddressNegotiator negotiator = new AddressNegotiator(_preferences.UseHiQnetListener);
			// At most three attempts. Trace: a success on attempt 1 stores the address and the
			// loop ends; two failures with any other status each show a Retry/Cancel dialog, and
			// the third failure takes the random branch whatever its status.
			int failedAttempts = 0;
			while (_preferences.AppIQNetAddrInfo == 0 && failedAttempts < 3)
			{
				failedAttempts++;

				// Negotiates address and returns status
				AddressNegotiator.AddressNegotiatorStatus status = negotiator.NegotiateNodeAddress();
				if (status == AddressNegotiator.AddressNegotiatorStatus.NegotiationSucceeded)
				{
					_preferences.AppIQNetAddrInfo = negotiator.NodeAddress;
					TeltaNexLog.Log(_preferences.AppIQNetAddrInfo, logType.discrepancy, logCategory.software, logPriority.medium, DateTime.Now, "AddressNegotiator",
						"Successfully negotiated device address " + _preferences.AppIQNetAddrInfo + ".");
				}
				else
				{
					// NegotiationFailed and AddressNodesTimeoutArpError give up at once instead of
					// offering a retry.
					if (failedAttempts >= 3 || status == AddressNegotiator.AddressNegotiatorStatus.NegotiationFailed || status == AddressNegotiator.AddressNegotiatorStatus.AddressNodesTimeoutArpError)
					{
						// Random.Next excludes its upper bound, so the fallback lies in 1 through
						// 65533 and is never 0, which also ends the loop.
						Random rand = new Random();
						_preferences.AppIQNetAddrInfo =
							(ushort)rand.Next(1, ushort.MaxValue - 1);
						StringBuilder sb = new StringBuilder("Unable to negotiate a device address.  Using ");
						sb.Append(_preferences.AppIQNetAddrInfo);
						sb.Append(".\r\nStatus=");
						sb.Append(status);
						TeltaNexLog.Log(_preferences.AppIQNetAddrInfo, logType.error, logCategory.software, logPriority.medium,
							DateTime.Now, "AddressNegotiator", "Unable to negotiate a device address.  Using " + _preferences.AppIQNetAddrInfo + ".\r\nStatus=" + status);
						break;
					}
					else
					{
						StringBuilder sb = new StringBuilder("Having trouble negotiating a device address.  Attempt ");
						sb.Append(failedAttempts);
						sb.Append(" of ");
						sb.Append("3.\r\nStatus=");
						sb.Append(status);
						// The dialog result is not read, so Retry and Cancel both lead to the next
						// attempt.
						WPFMessageBoxResult result = WPFMessageBox.Show(
						"Address Negotiation",
						sb.ToString(),
						WPFMessageBoxButtons.RetryCancel,
						WPFMessageBoxImage.Warning);
					}
				}
			}
      // True whenever negotiation ran, including when the random fallback was used.
      return true;
    }
    #endregion Private Methods


  }
}
