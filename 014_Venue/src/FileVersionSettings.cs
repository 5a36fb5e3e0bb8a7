/*
 * Works out versioned save paths for a venue file and persists the versioning state. SaveFile
 * either asks for a name through the injected dialog or reuses the loaded name, then strips any
 * trailing "_V<n>". It passes the base name to CreateNewFileNameWithVersion, which advances
 * CurrentFileVersion until the path is free. CurrentFileVersion is therefore shared state:
 * GetVersionNumber seeds it and the naming step moves it on. ToXml and FromXml store both
 * settings, and Clone and Declone copy them between instances.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;

namespace Venue
{
	public class FileVersionSettings : PropertyChangedBase, IFileVersionSettings
	{
		#region --- Construction ---
		/// <summary>
		/// FileVersioning Settings constructor
		/// </summary>
		/// <param name="fileDialog">file dialog used to request a filename</param>
		public FileVersionSettings(IFileDialog fileDialog)
		{
			if (fileDialog == null) throw new ArgumentNullException("File Version Settings constructor");

			_currentFileVersion = 0;
			_fileDialog = fileDialog;
		}
		#endregion // Construction

		#region --- IFileVersionSettings Properties ---
		public bool FileVersionEnabled
		{
			get { return _fileVersionEnabled; }
			set
			{
				_fileVersionEnabled = value;
				NotifyOfPropertyChange(() => FileVersionEnabled);
			}
		}
		/// <summary>
		/// Unlike FileVersionEnabled, this setter raises no property-change notification.
		/// </summary>
		public int CurrentFileVersion
		{
			get { return _currentFileVersion; }
			set
			{
				_currentFileVersion = value;
			}
		}
		#endregion // IFileVersionSettings Properties

		#region --- IFileVersionSettings Methods ---
		public void RevertToDefault()
		{
			CurrentFileVersion = 0;
			FileVersionEnabled = false;
		}
		#endregion // IFileVersionSettings Methods

		#region --- ICloneable implementation ---
		/// <summary>
		/// The clone shares this instance's file dialog and copies only the version number and the
		/// enabled flag.
		/// </summary>
		public object Clone()
		{
			FileVersionSettings fileVersioningModel = new FileVersionSettings(_fileDialog);
			fileVersioningModel.Copy(this);

			return fileVersioningModel;
		}
		/// <summary>
		/// Copies the values back from an edited clone. Any object that doesn't implement
		/// IFileVersionSettings is ignored.
		/// </summary>
		public void Declone(object clonedObject)
		{
			IFileVersionSettings versionSettingsClone = clonedObject as IFileVersionSettings;
			if (versionSettingsClone != null)
			{
				Copy(versionSettingsClone);
			}
		}
		#endregion // --- ICloneable implementation ---

		#region --- IFileVersionSettings Methods ---
		/// <summary>
		/// Determines and creates the correct versioned filename for the current Venue
		/// </summary>
		public string SaveFile(string fileName, ref string newFileName, ref bool saveCancelled)
		{
			// Returns the versioned path to save to, and newFileName receives the raw dialog
			// choice. saveCancelled is set only when the dialog returns nothing, and in that case
			// the unchanged fileName is returned.
			if (String.IsNullOrEmpty(fileName))
			{
				// File was never saved
				// Request a filename from the user
				newFileName = _fileDialog.ShowDialog(FileDialogType.Save, string.Empty);

				if (String.IsNullOrEmpty(newFileName) == false)
				{
					string fileNameNoExt = GetFileNameWithoutExtension(newFileName);		// strip the venue file extension
					string directoryPath = Path.GetDirectoryName(newFileName);

					int versionNumber = this.GetVersionNumber(newFileName);
					string versionText = VERSION_TEXT + versionNumber.ToString();

					// User may have entered a filename with a version number, need to strip it.
					if (versionNumber > 0)
						fileNameNoExt = fileNameNoExt.Remove(fileNameNoExt.Length - versionText.Length);

					// Example: the user enters Main_V3 plus the extension. versionNumber is 3,
					// versionText is "_V3" and the base becomes Main, so with the counter at 3 the
					// next step proposes Main_V4.
					CurrentFileVersion = versionNumber;

					return CreateNewFileNameWithVersion(directoryPath, fileNameNoExt);
				}
				else
				{
					saveCancelled = true;
				}
			}
			else
			{
				return SaveLoadedFileWithVersion(fileName);
			}

			return fileName;
		}

		public void ToXml(XmlTextWriter w)
		{
			w.WriteStartElement(FILE_VERSION_INFO);
			w.WriteAttributeString(CURRENT_FILE_VERSION, _currentFileVersion.ToString());
			w.WriteAttributeString(FILE_VERSION_ENABLED, _fileVersionEnabled.ToString());
			w.WriteEndElement();
		}
		public void FromXml(XmlTextReader r)
		{
			// Advances one node when the reader is not yet on the element. If it still isn't
			// there, both fields keep their values.
			if (r.Name != FILE_VERSION_INFO) r.Read();

			if (r.Name == FILE_VERSION_INFO)
			{
				// The TryParse calls write straight into the fields, so no notification is raised.
				// A missing or malformed attribute resets the value to 0 or false.
				int.TryParse(r.GetAttribute(CURRENT_FILE_VERSION), out _currentFileVersion);
				bool.TryParse(r.GetAttribute(FILE_VERSION_ENABLED), out _fileVersionEnabled);
			}
		}
		#endregion // IFileVersionSettings Methods

		#region --- File Naming Helpers ---
		/// <summary>
		/// Example: for Main_V12 the right-to-left regex captures "_V" and "12", and the name ends
		/// with "_V12", so 12 is returned. For Main_V3_old the captured text isn't at the end, so
		/// the result is 0, as it is for a name with no "_V&lt;digits&gt;" at all.
		/// </summary>
		public int GetVersionNumber(string fileName)
		{
			int versionNumber = 0;

			string fileNameWithoutExtension = GetFileNameWithoutExtension(fileName);

			string endString = string.Empty;
			Regex versionRegex = new Regex(NON_GREEDY_MATCH + VERSION_TEXT_MATCH + INTEGER_MATCH, RegexOptions.RightToLeft | RegexOptions.Singleline);
			Match versionMatch = versionRegex.Match(fileNameWithoutExtension);

			endString = versionMatch.Groups[VERSION_TEXT_INDEX].ToString() + versionMatch.Groups[VERSION_NUMBER_INDEX].ToString();
			if (versionMatch.Success && fileNameWithoutExtension.EndsWith(endString))
			{
				int.TryParse(versionMatch.Groups[VERSION_NUMBER_INDEX].ToString(), out versionNumber);
			}

			return versionNumber;
		}


		/// <summary>
		/// Used when the venue already has a name. A trailing version is removed and seeds
		/// CurrentFileVersion; otherwise the counter starts from 0, so a first save of Main gives
		/// Main_V1 if that file is free.
		/// </summary>
		private string SaveLoadedFileWithVersion(string fileName)
		{
			string fileNameNoExt = GetFileNameWithoutExtension(fileName);
			string directoryPath = Path.GetDirectoryName(fileName);

			int versionNumber = 0;

			versionNumber = this.GetVersionNumber(fileNameNoExt);
			if (versionNumber > 0)
			{
				string versionText = VERSION_TEXT + versionNumber.ToString();

				CurrentFileVersion = versionNumber;

				string newFilename = fileNameNoExt.Remove(fileNameNoExt.Length - versionText.Length);

				return CreateNewFileNameWithVersion(directoryPath, newFilename);
			}
			else
			{
				CurrentFileVersion = 0;
				return CreateNewFileNameWithVersion(directoryPath, fileNameNoExt);
			}
		}

		/// <summary>
		/// The counter is incremented before the name is built, so the result is always at least
		/// one above the incoming CurrentFileVersion. The counter is left at the number actually
		/// used.
		/// </summary>
		private string CreateNewFileNameWithVersion(string directoryPath, string fileNameWithoutVersion)
		{
			CurrentFileVersion += 1;
			// The application's venue file extension is always appended, whatever case the user typed.
			string newFileName = fileNameWithoutVersion + VERSION_TEXT + CurrentFileVersion.ToString() + FILE_EXTENSION;
			string newFilePath = Path.Combine(directoryPath, newFileName);

			// Verify the file doesn't already exist
			while (File.Exists(newFilePath))
			{
				// Example: base Main with the counter at 3 tries Main_V4. If that file exists it
				// tries Main_V5, and so on until a free path is found.
				CurrentFileVersion += 1;
				newFileName = fileNameWithoutVersion + VERSION_TEXT + CurrentFileVersion.ToString() + FILE_EXTENSION;
				newFilePath = Path.Combine(directoryPath, newFileName);
			}

			return newFilePath;
		}
		#endregion // File Naming Helpers

		#region --- Private Helpers ---
		private void Copy(IFileVersionSettings fileVersionModel)
		{
			CurrentFileVersion = fileVersionModel.CurrentFileVersion;
			FileVersionEnabled = fileVersionModel.FileVersionEnabled;
		}

		/// <summary>
		/// Null or blank input is returned as is. Otherwise the application extension is removed
		/// with RemoveLast, ignoring case.
		/// </summary>
		private string GetFileNameWithoutExtension(string fileName)
		{
			if (string.IsNullOrWhiteSpace(fileName))
				return fileName;

			return fileName.RemoveLast(TeltaNexStrings.APP_EXTENSION, StringComparison.InvariantCultureIgnoreCase);
		}
		#endregion
		#region --- Private Member Data ---

		private bool _fileVersionEnabled;
		private int _currentFileVersion;
		private readonly IFileDialog _fileDialog;

		/* XML Element/Attribute Labels */
		private const string FILE_VERSION_INFO = @"FileVersionInfo";
		private const string CURRENT_FILE_VERSION = @"CurrentFileVersion";		
		private const string FILE_VERSION_ENABLED = @"FileVersionEnabled";

		private static string FILE_EXTENSION { get { return TeltaNexStrings.APP_EXTENSION; } }
		private const string VERSION_TEXT = @"_V";
		/// <summary>
		/// Together these form ".*?(_V)(\d+)". Group 1 is the "_V" text and group 2 is the digits,
		/// matching the two index constants below.
		/// </summary>
		private const string NON_GREEDY_MATCH = @".*?";
		private const string VERSION_TEXT_MATCH = @"(_V)";
		private const string INTEGER_MATCH = @"(\d+)";
		private const int VERSION_TEXT_INDEX = 1;
		private const int VERSION_NUMBER_INDEX = 2;
		#endregion // Private Member Data
	}
}
