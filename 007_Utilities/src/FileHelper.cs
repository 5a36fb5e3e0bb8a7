using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Collections.Generic;
using Foundation;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Xml;
using System.Linq;
using Microsoft.VisualBasic.FileIO;
using System.Windows.Forms;
using System.Text;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Selects which kind of ACL GrantFullAccess edits.
    /// </summary>
    public enum FileOrDirectory
    {
        File,
        Directory
    }

    /// <summary>
    /// Static helpers for venue file access, permissions and the compressed venue file format. The
    /// single venue lock below is shared process-wide.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Lock the file handle so that other apps don't instigate
        /// a venue restore
        /// </summary>
        private static FileStream _venueFileLock = null;

        #region File Access Checks
        /// <summary>
        /// Checks if the specified venue file name is in use elsewhere.
        /// </summary>
        /// <param name="venueFileName">Name of the venue file.</param>
        /// <returns></returns>
        public static bool FileInUseElsewhere(string venueFileName)
        {
            // Opening for ReadWrite fails when another process holds the file. Any failure,
            // including a missing file, is reported as "in use" and shows a dialog.
            FileStream fs = null;
            try
            {
                FileInfo fi = new FileInfo(venueFileName);
                fs = fi.Open(FileMode.Open, FileAccess.ReadWrite);
            }
            catch (Exception)
            {
                // catch situation where a different instance has locked the file
                new Dialog<Answer>(DialogType.Error, "Error Saving File", "The file specified is in use by another application. Please close any other applications that may be using the file and try again.", Answer.Ok);
                return true;
            }
            finally
            {
                if (fs != null)
                {
                    // The test handle is closed at once so this check does not itself keep the
                    // file locked.
                    fs.Close();
                }
            }
            return false;
        }
        #endregion

        #region Permissions
        /// <summary>
        /// Checks if the file specified in the given location is writable.
        /// </summary>
        /// <param name="fullPath">Full path to the file</param>
        /// <param name="fileOrDirectory">Indicated whether to change directory or file permissions</param>
        /// <returns>True if the file was set as fully controlled.  False otherwise.</returns>
        public static bool GrantFullAccess(string fullPath, FileOrDirectory fileOrDirectory)
        {
            try
            {
                // Adds an Allow FullControl rule for the Everyone (World) SID. It returns true
                // only if the ACL was written. Errors are reported and give false.
                switch (fileOrDirectory)
                {
                    case FileOrDirectory.File:
                        FileInfo fileInfo = new FileInfo(fullPath);
                        FileSecurity fileSecurity = fileInfo.GetAccessControl();
                        // On a file, nothing inherits, so the rule is not inherited.
                        fileSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                        fileInfo.SetAccessControl(fileSecurity);
                        return true;
                    case FileOrDirectory.Directory:
                        DirectoryInfo info = new DirectoryInfo(fullPath);
                        DirectorySecurity directorySecurity = info.GetAccessControl();
                        // On a directory, files and subfolders inherit the rule, but
                        // NoPropagateInherit limits that to direct children only.
                        directorySecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                        info.SetAccessControl(directorySecurity);
                        return true;
                    default:
                        TelnetLog.Fail("Unknown type");
                        return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Copies by reading the whole file into memory, so it suits small files only. It returns
        /// false when the old file is missing, on any error, or if the permission grant fails.
        /// </summary>
        public static bool CopyFileFromPreviousVersion(string oldFile, string newFile)
        {
            try
            {
                if (File.Exists(oldFile))
                {
                    var bytes = File.ReadAllBytes(oldFile);
                    File.WriteAllBytes(newFile, bytes);
                    // The new copy is opened to everyone, so the result depends on that grant
                    // succeeding, not only on the copy.
                    return GrantFullAccess(newFile, FileOrDirectory.File);
                }
            }
            catch (Exception ex)
            {
                ExceptionTracker.Send(ex);
            }
            return false;
        }

        #region Save Checks
        /// <summary>
        /// Checks that all permissions and locks on the output file are cleared
        /// </summary>
        /// <param name="venueFilename"></param>
        /// <param name="fileExists"></param>
        /// <returns></returns>
        public static bool CheckOutput(string venueFilename, ref bool fileExists)
        {
            // Validate the venue file
            var fileInfo = new FileInfo(venueFilename);
            // fileExists is set before any early return, so the caller always gets it even when
            // the checks fail.
            fileExists = fileInfo.Exists;

            // Make sure directory exists
            if (fileInfo.Directory != null && !fileInfo.Directory.Exists)
            {
                new Dialog<Answer>(DialogType.Information, "Save Changes", "This Venue file does not exist.  Please use SaveAs to reset the file path name.", Answer.Ok);
                return false;
            }

            // Make sure filesystem permissions are OK
            if (fileExists && (fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                StringBuilder sb = new StringBuilder("The file '");
                sb.Append(venueFilename);
                sb.Append("' can not be written to because it is a read only file. ");
                new Dialog<Answer>(DialogType.Information, "Save Changes", sb.ToString(), Answer.Ok);
                return false;
            }

            // Make sure filesystem permissions are OK
            if (fileExists && (fileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
            {
                StringBuilder sb = new StringBuilder("The file '");
                sb.Append(venueFilename);
                sb.Append("' can not be written to because it is a hidden file. ");
                new Dialog<Answer>(DialogType.Information, "Save Changes", sb.ToString(), Answer.Ok);
                return false;
            }

            // Checks look OK
            return true;
        }
        #endregion

        #region File Checks

        /// <summary>
        /// Checks to see whether or not we can write a file to a given directory.  
        /// </summary>
        /// <param name="directoryPath">The path to check.</param>
        /// <returns>Returns true only if we are able to write, false otherwise.</returns>
        public static bool CanWriteToDirectory(string directoryPath)
        {
            // Default to false - must prove we can write.
            bool isWritable = false;

            // Generate a fully qualified path name to a non-existent file.
            string fileName = directoryPath + @"\" + Path.GetRandomFileName();
            // Probes by really creating a randomly named file and deleting it, because ACL
            // inspection alone does not show effective write rights.
            try
            {
                try
                {
                    // Attempt to open a file at the destination
                    using (FileStream fs = new FileStream(fileName, FileMode.CreateNew))
                    {
                        // Attempt to write a byte to the file so we don't leave an empty file in the directory.
                        fs.WriteByte(0xff);
                    }

                    // Make sure the file exists
                    if (File.Exists(fileName))
                    {
                        // Delete the file we created
                        File.Delete(fileName);
                        // True only after the file was both created and deleted without error.
                        isWritable = true; // Writing is possible
                    }
                }
                catch (UnauthorizedAccessException) { isWritable = false; }  // No rights to write.
                catch (System.Security.SecurityException) { isWritable = false; } // No rights to write.
                catch (IOException) { isWritable = false; } // No rights to write.
                catch (Exception) { isWritable = false; } // Generic failure of some kind.
            }
            finally
            {
                // If we created the junk file, make sure we delete it.
                if (File.Exists(fileName))
                {
                    // A File.Delete failure here is not caught, so it escapes to the caller.
                    File.Delete(fileName);
                }
            }

            return isWritable;
        }

        /// <summary>
        /// Makes a file hidden
        /// </summary>
        /// <param name="filename"></param>
        public static void MakeFileHidden(string filename)
        {
            // Does nothing for empty names or missing files, and only sets the attribute if it is
            // not already set.
            if (!string.IsNullOrWhiteSpace(filename) && File.Exists(filename))
            {
                var fileInfo = new FileInfo(filename);
                if ((fileInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    fileInfo.Attributes |= FileAttributes.Hidden;
                }
            }
        }

        /// <summary>
        /// Makes a directory hidden
        /// </summary>
        public static void MakeDirectoryHidden(string path)
        {
            // Empty or missing paths are silently ignored.
            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            {
                return;
            }

            var info = new DirectoryInfo(path);
            if ((info.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
            {
                info.Attributes |= FileAttributes.Hidden;
            }
        }
        #endregion

        #region Retrieve Files
        /// <summary>
        /// Gets the full directory path to the most recently modified file in a given directory
        /// This is useful for finding an active clipboard file
        /// </summary>
        public static string GetMostRecentFileInDirectory(string path, string searchPattern = null)
        {
            // Returns an empty string, not null, when the folder is empty, missing or unreadable.
            var fileArray = GetFilesInDirectory(path, searchPattern);
            var newestFile = string.Empty;

            if (fileArray != null && fileArray.Length > 0)
            {
                var firstOrDefault = fileArray.OrderByDescending(x => x.LastWriteTime.Ticks).FirstOrDefault();
                if (firstOrDefault != null)
                {
                    newestFile = firstOrDefault.FullName;
                }
            }

            return newestFile;
        }

        /// <summary>
        /// Gets the full directory path to the least recently file in a given directory
        /// This is useful for finding data that clean up should delete
        /// </summary>
        public static string GetOldestFileInDirectory(string path, string searchPattern = null)
        {
            var fileArray = GetFilesInDirectory(path, searchPattern);
            var oldestFile = string.Empty;

            if (fileArray != null && fileArray.Length > 0)
            {
                // Takes the last item of a descending order, which is the entry with the earliest
                // write time. Ties resolve by the stable order of GetFiles.
                var lastOrDefault = fileArray.OrderByDescending(x => x.LastWriteTime.Ticks).LastOrDefault();
                if (lastOrDefault != null)
                {
                    oldestFile = lastOrDefault.FullName;
                }
            }

            return oldestFile;
        }

        /// <summary>
        /// Gets a list of files in the given directory that match the search pattern
        /// Search pattern can use the * and ? wildcard directors
        /// </summary>
        public static FileInfo[] GetFilesInDirectory(string path, string searchPattern = null)
        {
            // Always returns an array, never null. Errors such as a missing folder are swallowed
            // and give an empty array.
            var fileArray = new FileInfo[]{};

            if (string.IsNullOrWhiteSpace(path))
            {
                return fileArray;
            }

            try
            {
                var dirInfo = new DirectoryInfo(path);
                // Only the top folder is searched when a pattern is given.
                fileArray = string.IsNullOrWhiteSpace(searchPattern)
                                ? dirInfo.GetFiles()
                                : dirInfo.GetFiles(searchPattern, System.IO.SearchOption.TopDirectoryOnly);
            }
            catch (Exception)
            {
                //ignore
            }

            return fileArray;
        }
        #endregion

        #region General Directory
        /// <summary>
        /// A valid directory was provided in the save as dlg so save it as the default setting.
        /// </summary>
        /// <param name="venueFileName"></param>
        public static void SetDefaultVenueDirectory(string venueFileName)
        {
            if (string.IsNullOrEmpty(venueFileName))
            {
                return;
            }

            // Besides storing the preference, this changes the process working directory, which
            // affects every later relative path in the application.
            if (Directory.Exists(Path.GetDirectoryName(venueFileName)))
            {
                // Save the path to the file so we can open the folder from the start page
                TeltaNexApplication.GeneralSettingsPreferences.DefaultStartDirectory = Path.GetDirectoryName(venueFileName);

                // Set the working directory to the new path
                Directory.SetCurrentDirectory(TeltaNexApplication.GeneralSettingsPreferences.DefaultStartDirectory);
            }
            else
            {
                // Inform the operator that the save location was not valid
                new Dialog<Answer>(DialogType.Error, "Invalid path", "File was NOT saved. Invalid path", Answer.Ok);
            }
        }

        #endregion

        #region Clipboard File Operations

        /// <summary>
        /// The list of temp folder files held by the clipboard
        /// </summary>
        public static IList<string> RetrieveTempFilesFromClipboard()
        {
            var tmpPathList = new List<string>();

            // Only clipboard data in the application's own versioned format is read. Other content
            // gives an empty list.
            if (System.Windows.Forms.Clipboard.ContainsData(TeltaNexStrings.VERSIONED_CLIPBOARD_PREFIX))
            {
                try
                {
                    // Refresh the clipboard to get latest data
                    // !!IMPORTANT!!  The line below fixes the data marshalling issues with Clipboard.GetData
                    System.Collections.IEnumerable data;
                    // GetData must run while this deserialization coordinator is active. It is
                    // disposed immediately after, so the coordinator covers only this read.
                    using (var deserializeSetter = DeserializationGlobalService.SetCoordinator(new DeserializationCoordinator(true)))
                    {
                        data = System.Windows.Forms.Clipboard.GetData(TeltaNexStrings.VERSIONED_CLIPBOARD_PREFIX) as System.Collections.IEnumerable;
                    }

                    if (data != null)
                    {
                        foreach (var obj in data)
                        {
                            var node = obj as INodeMemento;
                            var collection = obj as ICollectionMemento;
                            // Node items give one path and collection items give several. Other
                            // objects on the clipboard are skipped.
                            if (node != null)
                            {
                                tmpPathList.Add(node.FilePath);
                            }
                            else if (collection != null)
                            {
                                tmpPathList.AddRange(((IUseFiles)collection).FilePaths);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    var message = string.Format("Retrieving items from clipboard failed: {0}", ex);
                    TelnetLog.Fail(message);
                }
            }
            return tmpPathList;
        }

        /// <summary>
        /// Move a temporary file to its real name
        /// </summary>
        /// <param name="tempFile"></param>
        /// <param name="originalFile"></param>
        /// <returns></returns>
        public static bool MoveTemporaryFileToOriginal(string tempFile, string originalFile)
        {
            // Overwrites any existing target. It returns false after showing an error dialog, so
            // callers need not show their own message.
            try
            {
                FileSystem.MoveFile(tempFile, originalFile, true);
            }
            catch (Exception ex)
            {
                bool writeErrorHardDrive = false;

                // See if this is a read only issue
                if (ex is UnauthorizedAccessException)
                {
                    DirectoryInfo parentDir = FileSystem.GetDirectoryInfo(originalFile);
                    parentDir = parentDir.Parent;
                    // Uses bitwise OR, so the comparison is true only when the grandparent's
                    // attributes equal ReadOnly alone.
                    if (parentDir != null && parentDir.Parent != null && (parentDir.Parent.Attributes | FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        writeErrorHardDrive = true;
                    }

                    FileInfo fi = FileSystem.GetFileInfo(originalFile);
                    // When access was denied and the target file exists, the cause is assumed to
                    // be a lock held by another program.
                    if (fi.Exists && !writeErrorHardDrive)
                    {
                        // catch situation where a different instance has locked the file
                        new Dialog<Answer>(DialogType.Error, "Error Saving Venue File", "The file specified is in use by another application. Please close any other applications that may be using the file and try again.", Answer.Ok);
                    }
                    else
                    {
                        TelnetLog.Assert(writeErrorHardDrive);
                        new Dialog<Answer>(DialogType.Error, "Error Saving Venue File", "There is a problem writing the Venue to the location specified.  Please select another directory and try again.", Answer.Ok);
                    }
                }
                else
                {
                    new Dialog<Answer>(DialogType.Error, "Error Saving Venue File", "The Venue file could not be written.", Answer.Ok);
                }
                return false;
            }
            return true;
        }
        #endregion

        #region Saving/Loading of File Entries
        public static VenueFileHeader ReadVenueFileHeader(FileStream fs)
        {
            // The header is a fixed 12 bytes read from the current stream position, so the stream
            // must be at the start of the file.
            byte[] bytes = new byte[12];

            // The number of bytes read is not checked. A file shorter than 12 bytes leaves zeros
            // at the end of the buffer.
            fs.Read(bytes, 0, bytes.Length);

            VenueFileHeader header = VenueFileHeader.FromByteArray(bytes);

            return header;
        }

        /// <summary>
        /// Lock the venue file that is in use
        /// </summary>
        /// <param name="fileName"></param>
        public static void LockVenueFile(string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName) && File.Exists(fileName))
            {
                // The lock is a read handle that stays open until UnlockVenueFile. Calling this
                // twice replaces the field without closing the first handle.
                _venueFileLock = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Read);
            }
        }

        /// <summary>
        /// Unlock the current venue file
        /// </summary>
        public static void UnlockVenueFile()
        {
            if (_venueFileLock != null)
            {
                _venueFileLock.Close();
                _venueFileLock = null;
            }
        }

        /// <summary>
        /// Creates a venue file entry from a memory stream.
        /// </summary>
        /// <param name="type">The type to create.</param>
        /// <param name="stream">The memory stream containing the data.</param>
        /// <param name="handleBufferOverflow">flag to resize if the stream is greater that length</param>
        /// <param name="venueFileStream"> The venue file to write the stream to</param>
        /// <param name="tableOfContents"> Add this entry to the ToC</param>
        public static void CreateVenueFileEntry(
                               EntryType type, 
                               MemoryStream stream, 
                               bool handleBufferOverflow,
                               FileStream venueFileStream,
                               List<VenueFileEntry> tableOfContents)
        {
            // Drops everything past the current position, so data left over from a longer earlier
            // write in a reused stream is not stored.
            if (handleBufferOverflow && stream.Position < stream.Length)
            {
                stream.SetLength(stream.Position);
            }

            VenueFileEntry fileEntry = new VenueFileEntry(type);

            // The hash is taken over the uncompressed data.
            fileEntry.CalculateHash(stream);

            // The offset is taken before writing, so entries must be written one after another on
            // the same stream for the table of contents to match.
            fileEntry.DataIndex = venueFileStream.Position;
            // DataSize is the compressed length, which is what DecompressVenueFileEntry reads
            // back.
            fileEntry.DataSize = WriteCompressedData(stream, venueFileStream);

            tableOfContents.Add(fileEntry);
        }


        /// <summary>
        /// Writes compressed data to venue file.
        /// </summary>
        /// <param name="stream">The data.</param>
        /// <returns>Returns the length of the data.</returns>
        public static long WriteCompressedData(MemoryStream xmlStream, FileStream venueFileStream)
        {
            // Position is reset, but ToArray copies the whole buffer regardless, so the caller's
            // length, not position, decides what is stored.
            xmlStream.Position = 0;
            byte[] xmlData = xmlStream.ToArray();
            MemoryStream compressedStream = new MemoryStream();
            DeflaterOutputStream compressionStream = new DeflaterOutputStream(compressedStream);
            compressionStream.Write(xmlData, 0, xmlData.Length);
            // Closing the deflater flushes its last block. Without this the compressed bytes would
            // be truncated.
            compressionStream.Close();
            byte[] compressedData = compressedStream.ToArray();
            venueFileStream.Write(compressedData, 0, compressedData.Length);

            // added cast from long to long to be explicit about the cast because there was a problem compiling debug code.
            return (long)compressedData.LongLength;
        }

        public static XmlTextWriter CreateXMLWriter(MemoryStream stream)
        {
            // A null encoding makes XmlTextWriter write UTF-8.
            XmlTextWriter writer = new XmlTextWriter(stream, null)
            {
                Formatting = Formatting.Indented,
                IndentChar = '\t',
                Indentation = 1
            };

            return writer;
        }

        /// <summary>
        /// Writes the venue header.
        /// </summary>
        public static void WriteVenueHeader(FileStream fileStream, List<VenueFileEntry> tableOfContents)
        {
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = CreateXMLWriter(stream);

            writer.WriteStartElement("Venue");
            // Records the application key and product version, so readers can tell which build
            // wrote the file.
            writer.WriteAttributeString("Version", RegistryAccess.ApplicationKey);
            writer.WriteAttributeString("FileVersion", Application.ProductVersion);
            writer.WriteAttributeString("xml:lang", System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            writer.WriteEndElement();
            // Flush so the XML reaches the memory stream before it is compressed.
            writer.Flush();

            CreateVenueFileEntry(
                            EntryType.VenueHeader, 
                            stream,
                            true, 
                            fileStream, 
                            tableOfContents);
        }

        /// <summary>
        /// Given an entry it creates a memory stream.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="venueFileStream">The venue file to read from</param>
        /// <param name="tableOfContents"> Entries in the ToC to read </param>
        /// <returns>Returns a memory stream.</returns>
        public static MemoryStream GetStreamFromEntry(EntryType type,
                                                      FileStream venueFileStream,
                                                      List<VenueFileEntry> tableOfContents)
        {
            // Only the first entry of the given type is used. Use GetStreamsFromEntry when a type
            // can repeat.
            var fileEntry = tableOfContents.Find(entry => (entry.Type == type));
            if (fileEntry == null)
            {
                return null;
            }

            return DecompressVenueFileEntry(fileEntry, venueFileStream);
        }

        /// <summary>
        /// Given an entry it creates a memory stream.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="venueFileStream">The venue file to read from</param>
        /// <param name="tableOfContents"> Entries in the ToC to read </param>
        /// <returns>Returns a memory stream.</returns>
        public static List<MemoryStream> GetStreamsFromEntry(
                                            EntryType type,
                                            FileStream venueFileStream,
                                            List<VenueFileEntry> tableOfContents)
        {
            // Streams are returned in table-of-contents order.
            var entries = tableOfContents.FindAll(entry => entry.Type == type);
            var streams = new List<MemoryStream>();

            long gcDataSize = 0;
            foreach (var myEntry in entries)
            {
                var ms = DecompressVenueFileEntry(myEntry, venueFileStream);
                streams.Add(ms);

                // keep track of the amount of data we are buffering so we can trigger
                // garbage collection if we're dealing with large files that could cause 
                // out of memory exceptions
                gcDataSize += ms.Length;
                // Forces a collection after one entry of 349525 bytes or more, or once more than
                // 3145728 bytes (3 MiB) have built up since the last collection. For example,
                // three 1.1 MB entries trigger it on the third.
                if ((ms.Length >= 349525L)
                    || (gcDataSize > 3145728L))
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    gcDataSize = 0;
                }
            }

            return streams;
        }

        public static MemoryStream DecompressVenueFileEntry(VenueFileEntry entry, FileStream venueFileStream)
        {
            // the entry must lie entirely within the venue file
            long fileLength = venueFileStream.Length;
            // The checks are ordered so that fileLength - DataIndex is computed only once
            // DataIndex is known to be in range, which keeps the subtraction from overflowing.
            if (entry.DataIndex < 0
                || entry.DataSize < 0
                || entry.DataIndex > fileLength
                || entry.DataSize > fileLength - entry.DataIndex)
            {
                throw new InvalidDataException("The venue file entry lies outside the bounds of the venue file.");
            }

            var data = new byte[entry.DataSize];

            // put the file stream back in place for reading
            venueFileStream.Seek(entry.DataIndex, SeekOrigin.Begin);
            // A single Read is assumed to fill the buffer; the count it returns is not checked.
            venueFileStream.Read(data, 0, data.Length);

            // inflate the compressed data
            var max = new MemoryStream();
            using (var sm = new InflaterInputStream(new MemoryStream(data)))
            {
                var wrkBuffer = new byte[4096]; // data is read by the decompressor in 4K chunks
                int count;
                do
                {
                    // A read count of 0 ends the loop. Writing 0 bytes on the final pass has no
                    // effect.
                    count = sm.Read(wrkBuffer, 0, wrkBuffer.Length);
                    max.Write(wrkBuffer, 0, count);
                }
                while (count > 0);
            }
            // Rewound so callers can read from the start.
            max.Position = 0;

            return max;
        }
       #endregion
    }
}
