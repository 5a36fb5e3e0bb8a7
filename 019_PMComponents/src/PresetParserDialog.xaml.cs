/*
 * Builds a preset database from preset-definition CSV files and from text dumps of a device's
 * state variables, and can write such dumps. ReadGeneralCVS picks ParseDrivePackCSV or
 * ParseBlurCSV from the file-name prefix. Each parse loads next-free keys from the Counters table
 * with UpdateCounters, then resolves every data row's preset through GetPresetID. The first time a
 * preset is seen, GetPresetID either recalls it on a preset-parser node and walks its state
 * variables through PresetCallback, or reads a dump file through ParseDumpFile. Both paths add
 * rows through LookupSVAddress, AddSVValueRow and AddBlockData, and UpdateDatabase then saves the
 * tables and writes the advanced keys back into Counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Text;
using System.Windows;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Storage.Database;
using Utilities;

namespace PMComponents
{
    /// <summary>
    /// Interaction logic for PresetParserDialog.xaml
    /// </summary>
    public partial class PresetParserDialog : Window, IHandle<SelectionEvent>
    {
        /// <summary>
        /// Decides which value table AddSVValueRow writes to. ParseDrivePackCSV sets it to DPDA,
        /// and a TABLE row in a Blur file sets it by enum name. Because the field is static, its
        /// value otherwise carries over from one parse to the next.
        /// </summary>
        static ParserValueTable _currentValueTable = ParserValueTable.VTX;

        /// <summary>
        /// Relative preset-file paths from CSV rows are appended to this string directly, with no
        /// separator added, so it must end with a backslash.
        /// </summary>
        const string DeviceFilePath = @"C:\_Perforce_\VALRIBEX2\PM\PMAdlerMainline\Docs\Device Files\";
        /// <summary>
        /// Starting location for both the single-file picker and the folder picker that choose
        /// preset CSV files.
        /// </summary>
        const string CsvFilePath = @"C:\_DevUser_\_PresetDump_\Beatles";
        /// <summary>
        /// Starting folder for choosing the text file that a dump is written to or read from.
        /// </summary>
        const string PresetsDumpPath = @"C:\_DevUser_\_PresetDump_";

        /// <summary>
        /// These are TableID keys of rows in the Counters table. UpdateCounters reads each of these
        /// rows and UpdateDatabase writes each one back, using Single, so each TableID must have
        /// exactly one row.
        /// </summary>
        const int PresetsCounter = 1;
        const int BlockIDCounter = 3;
        const int BlockDummyCounter = 4;
        const int PresetDummyCounter = 5;
        const int SvValuesCounter = 6;
        const int SvAddressCounter = 7;

        /// <summary>
        /// Largest byte count stored in one Blocks row. Longer blocks are split into several rows
        /// that share one BlockID.
        /// </summary>
        const int MaxBlockData = 8000;

        /// <summary>
        /// Channel that PresetCallback accepts and DebugCallback writes. It is set by GetPresetID,
        /// by the channel loop in DebugPreset_Click and by channel lines in ParseDumpFile. The
        /// value 0xff, passed by drive-pack parsing, lets every channel through.
        /// </summary>
        static byte _channelNumber;
        /// <summary>
        /// Next free keys for new rows: the preset id, the block id, the block row key, the address
        /// row key, the value row key and the preset row key. UpdateCounters loads them and
        /// UpdateDatabase saves them; in between, each one advances by one per row it keys.
        /// </summary>
        static short _presetIndex;
        static short _blockIdIndex;
        static short _blockDummyIndex;
        static short _svAddressIndex;       
        static int _svValuesIndex;
        static short _presetDummyIndex;

        /// <summary>
        /// The callbacks are static and receive no parser argument. So the parser they query for
        /// ProcessingType must be stored here before each traversal.
        /// </summary>
        static IPresetParser _presetParser;
        /// <summary>
        /// Open only while DebugPreset_Click is writing a dump; DebugCallback writes through it and
        /// must not run when it is null.
        /// </summary>
        static TextWriter _textWriter;

        IEventAggregator _events;
        /// <summary>
        /// Node from the last selection event that held exactly one device view model with a Node
        /// model, or null. The dump buttons act on it.
        /// </summary>
        Node _selectedNode;

        /// <summary>
        /// Centers the dialog over the application's main window, keeps it out of the taskbar, and
        /// registers with the aggregator so selection events reach Handle.
        /// </summary>
        public PresetParserDialog(IEventAggregator events)
        {
            _events = events;
            InitializeComponent();
            // The window binds to itself, so XAML bindings resolve against this dialog's members.
            DataContext = this;
            ShowInTaskbar = false;
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _events.Subscribe(this);
        }

        #region SelectionEvent Methods

        /// <summary>
        /// Keeps the selected node only when exactly one item is selected, that item is an
        /// IDeviceViewModel and its Model is a Node. A null list, several items, a non-device item
        /// or a non-node model all clear _selectedNode.
        /// </summary>
        public void Handle(SelectionEvent message)
        {
            if (message.SelectedItems != null && message.SelectedItems.Count() == 1)
            {
                IDeviceViewModel vm = message.SelectedItems[0] as IDeviceViewModel;
                if (vm != null)
                {
                    Node node = vm.Model as Node;
                    if (node != null)
                    {
                        _selectedNode = node;
                        IPresetParser pp = node as IPresetParser;

                        // Speaker tuning protection is turned off on every preset parser node
                        // selected while this dialog is subscribed.
                        if (pp != null)
                        {
                            pp.SpeakerTuningProtectionEnabled = false;
                        }
                        // The return keeps the node just stored; only the fall-through paths reach
                        // the reset below.
                        return;
                    }
                }
            }
            _selectedNode = null;
        }

        #endregion

        /// <summary>
        /// Called by PMPresets_Traverse once per object and state variable. It filters by channel,
        /// drops variables the parser marks NotRecalled, and finds or adds the address row. It then
        /// stores one value row: null for a default value or an empty block, a block id for block
        /// data, and the value's text otherwise. All rows are keyed by the static _presetIndex, so
        /// GetPresetID must not advance that index until the traversal ends.
        /// </summary>
        static void PresetCallback(TELTANEX.VALRIBEX.Storage.Object obj, StateVariable sv, byte channel)
        {
            
            // With _channelNumber 2, channel 2 and channel 0 pass, and channel 3 returns. With
            // _channelNumber 0xff every channel passes. Channel 0 passes whatever channel is
            // selected.
            if (channel != _channelNumber && channel != 0 && _channelNumber != 0xff)
            {
                return;
            }

            // The processing type is part of the address key in LookupSVAddress. So the same
            // variable under two processing types gets two address rows.
            ProcessingType processing = _presetParser.PMPresets_ProcessingType(obj, sv);

            if (processing == ProcessingType.NotRecalled)
            {
                return;
            }

            int objAddr = (int)obj.Address;
            short addrIdx = LookupSVAddress(objAddr, sv, processing);
           
            byte[] bytes;

            // Both block data types hold a byte array in Value and are split into Blocks rows
            // instead of being stored as text.
            if (sv.DataType == eSvValueTypes.Block || sv.DataType == eSvValueTypes.Block2)
            {
                bytes = (byte[])sv.Value;
                if (bytes.Length == 0)
                {
                    // An empty block is stored as a null value, the same marker used for a default
                    // scalar, and no Blocks row is written.
                    AddSVValueRow(addrIdx, null);
                }
                else
                {
                    AddBlockData(addrIdx, bytes);
                }
            }
            else
            {
                if (sv.Value == sv.DefaultValue)  // everything is initialized to it's default val.
                {
                    AddSVValueRow(addrIdx, null);
                }
                else
                {
                    // A non-default scalar is stored as the text from its ToString, and
                    // ParseDumpFile stores dump values as the same kind of text.
                    string value = sv.Value.ToString(); 
                    AddSVValueRow(addrIdx, value);
                }
            }
        }

        /// <summary>
        /// Find-or-add on the address table, keyed by object address, state-variable ID, data type
        /// and processing type; it returns the row's IDX. For example, with no match and
        /// _svAddressIndex at 57, it adds a row with IDX 57, advances the index to 58 and returns
        /// 57. A later call with the same key finds that row and returns 57 without adding another.
        /// </summary>
        static short LookupSVAddress(int objAddr, StateVariable sv, ProcessingType processing)
        {
            // 1. Have we added this SVAddress already
            IEnumerable<PresetsDatabaseDataSet.SVAddressesRow> svAddressRows = 
                PresetDatabase.Instance.DataSet.SVAddresses.Where(a => a.ObjAddr == objAddr && 
                                                                       a.SVID == sv.ID && 
                                                                       a.DataType == (int)sv.DataType &&
                                                                       a.ProcessType == (byte)processing);

            // If several rows match, the first one found is used.
            PresetsDatabaseDataSet.SVAddressesRow addrRow = svAddressRows.FirstOrDefault();

            // 2. If not add it
            if (addrRow == null)
            {
                // The new row's IDX is the next free address key. The ID is narrowed to short and
                // the data type and processing type to byte to match the row's columns.
                addrRow = PresetDatabase.Instance.DataSet.SVAddresses.AddSVAddressesRow(_svAddressIndex, 
                                                                                        objAddr, 
                                                                                        (short)sv.ID,
                                                                                        (byte)sv.DataType,
                                                                                        (byte)processing);
                _svAddressIndex++;
            }

            // The returned IDX is what value rows store as their address link.
            return addrRow.IDX;
        }

        /// <summary>
        /// Adds one value row that links the current preset id (_presetIndex) to an address index.
        /// A null dbValue marks a default or empty value. The row's own key is _svValuesIndex,
        /// which advances only when a row was actually added.
        /// </summary>
        static void AddSVValueRow(short addrIdx, string dbValue)
        {
            // Only five table kinds are handled here; any other value of _currentValueTable falls
            // to default and returns without adding a row or using a key.
            switch (_currentValueTable)
            {               
                case ParserValueTable.DPDA:
                    PresetDatabase.Instance.DataSet.SVValues_DPDA.AddSVValues_DPDARow(_presetIndex, addrIdx, dbValue, _svValuesIndex);
                    break;

                case ParserValueTable.VTX:
                    PresetDatabase.Instance.DataSet.SVValues_VTX.AddSVValues_VTXRow(_presetIndex, addrIdx, dbValue, _svValuesIndex);
                    break;

                case ParserValueTable.Vertec:
                    PresetDatabase.Instance.DataSet.SVValues_Vertec.AddSVValues_VertecRow(_presetIndex, addrIdx, dbValue, _svValuesIndex);
                    break;

                case ParserValueTable.VRX:
                    PresetDatabase.Instance.DataSet.SVValues_VRX.AddSVValues_VRXRow(_presetIndex, addrIdx, dbValue, _svValuesIndex);
                    break;

                case ParserValueTable.VTX_F:
                    PresetDatabase.Instance.DataSet.SVValues_VTX_F.AddSVValues_VTX_FRow(_presetIndex, addrIdx, dbValue, _svValuesIndex);
                    break;

                default:
                    return;
            }
            _svValuesIndex++;
        }

        /// <summary>
        /// Splits the bytes into chunks of at most MaxBlockData. Each chunk becomes a Blocks row
        /// with its own row key and the shared current block id, and then one value row carries
        /// that block id as text. For example, 14246 bytes with _blockDummyIndex d and
        /// _blockIdIndex b give rows (d, b, 8000 bytes) and (d+1, b, 6246 bytes), then a value row
        /// "b"; the keys end at d+2 and b+1.
        /// </summary>
        static void AddBlockData(short addrIdx, byte[] bytes)
        {
            int length = bytes.Length;
            int i = 0;

            while (i < length)
            {
                // subLength is whatever remains, capped below at the chunk limit, so the last
                // chunk takes the remainder and the loop ends exactly at length.
                int subLength = (length - i);
                if (subLength > MaxBlockData)
                {
                    subLength = MaxBlockData;
                }

                byte[] subBytes = new byte[subLength];
                Buffer.BlockCopy(bytes, i, subBytes, 0, subLength);

                // Chunk row keys rise in the order the chunks occur, which is what lets a reader
                // rebuild the block by sorting on DummyID.
                PresetDatabase.Instance.DataSet.Blocks.AddBlocksRow(_blockDummyIndex, _blockIdIndex, subBytes);
                _blockDummyIndex++;
                i += subLength;
            }

            // The value column holds the block id in decimal text; rows in Blocks with that
            // BlockID hold the data.
            string dbValue = _blockIdIndex.ToString();
            AddSVValueRow(addrIdx, dbValue);
            // The block id advances only after the value row is written, so that row refers to the
            // id the chunks were stored under.
            _blockIdIndex++;
        }

        /// <summary>
        /// Round-trip check of the block split. It stores 14246 random bytes as chunks, saves the
        /// counters and Blocks, reloads Blocks, and reassembles the rows with this block id in
        /// DummyID order. It then compares the result byte by byte with the source and plays an
        /// exclamation once for each byte that differs. No value or address row is added.
        /// </summary>
        void DebugBlock()
        {
            // 14246 bytes give two chunks, one of 8000 bytes and one of 6246, so the test covers
            // both a full chunk and a partial chunk.
            byte[] bytes = new byte[14246];
            Random r = new Random();
            r.NextBytes(bytes);

            // The counters are loaded first so the test rows use the next free keys, not keys
            // already in the database.
            UpdateCounters();

            int length = bytes.Length;
            int i = 0;

            while (i < length)
            {
                int subLength = (length - i);
                if (subLength > MaxBlockData)
                {
                    subLength = MaxBlockData;
                }

                byte[] subBytes = new byte[subLength];
                Buffer.BlockCopy(bytes, i, subBytes, 0, subLength);

                PresetDatabase.Instance.DataSet.Blocks.AddBlocksRow(_blockDummyIndex, _blockIdIndex, subBytes);
                _blockDummyIndex++;
                i += subLength;
            }

            _blockIdIndex++;

            // The counters are saved before Blocks so the keys just used are recorded as taken.
            PresetsDatabaseDataSet.CountersRow counterRow = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == BlockIDCounter);
            counterRow.Counter = _blockIdIndex;

            PresetsDatabaseDataSet.CountersRow dummyRow = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == BlockDummyCounter);
            dummyRow.Counter = _blockDummyIndex;

            PresetDatabase.Instance.CountersTableAdapter.Update(PresetDatabase.Instance.DataSet.Counters);
            PresetDatabase.Instance.CountersTableAdapter.Fill(PresetDatabase.Instance.DataSet.Counters);

            PresetDatabase.Instance.BlocksTableAdapter.Update(PresetDatabase.Instance.DataSet.Blocks);
            PresetDatabase.Instance.BlocksTableAdapter.Fill(PresetDatabase.Instance.DataSet.Blocks);

            // The block id was advanced past the test block, so stepping back one gives the id the
            // chunks were stored under.
            _blockIdIndex--;

            // Ordering by DummyID restores chunk order, because AddBlocksRow received rising keys
            // in the same order the chunks were cut.
            IEnumerable<PresetsDatabaseDataSet.BlocksRow> blockRows = PresetDatabase.Instance.DataSet.Blocks.
                                                                      Where(b => b.BlockID == _blockIdIndex).
                                                                      OrderBy(b => b.DummyID);

            length = 0;
            byte[] outBuf = null;

            foreach (PresetsDatabaseDataSet.BlocksRow row in blockRows)
            {
                // Each chunk grows the output by allocating a new buffer and copying the old bytes
                // in front, so outBuf ends as the chunks joined in order.
                byte[] newOutBuf = new byte[length + row.Block.Length];
                if (length > 0)
                {
                    Buffer.BlockCopy(outBuf, 0, newOutBuf, 0, length);
                }
                Buffer.BlockCopy(row.Block, 0, newOutBuf, length, row.Block.Length);
                outBuf = newOutBuf;
                length += row.Block.Length;
            }

            for (i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != outBuf[i])
                {
                    SystemSounds.Exclamation.Play();
                }
            }
        }

        /// <summary>
        /// Returns the first venue device under the root node collection whose product name equals
        /// productName and which implements IPresetParser. If no device qualifies, it beeps and
        /// returns null, and callers must handle the null.
        /// </summary>
        static IPresetParser FindPresetParserNode(string productName)
        {
            // The name written without a space is changed to the spaced form before comparing;
            // LookupAmpType and DebugPreset_Click also test the unspaced form.
            if (productName == "I-Tech 4x3500HD")
            {
                productName = "I-Tech 4x3500 HD";
            }

            NodeCollection rootNodeCollection = NodeCollectionManager.Instance.RootNodeCollection;
            foreach (IVenueDevice dev in rootNodeCollection.AllVenueDevices)
            {
                // A device with a matching name that is not a preset parser is skipped, and the
                // search goes on to later devices.
                if (dev.ProductInfo.ProductName == productName)
                {
                    IPresetParser p = dev as IPresetParser;
                    if (p != null)
                    {
                        return p;
                    }
                } 
            }

            SystemSounds.Beep.Play();
            return null;
        }
               
        /// <summary>
        /// Dispatches on the text before the first underscore in the file name. "DrivePack_a.csv"
        /// goes to ParseDrivePackCSV, while "Blur_a.csv" and "4CH_a.csv" go to ParseBlurCSV. A name
        /// with no underscore, or with any other prefix, beeps and reads nothing.
        /// </summary>
        void ReadGeneralCVS(string path)
        {            
            string fileName = Path.GetFileName(path);
            int sepIdx = fileName.IndexOf('_');
            if (sepIdx < 0)
            {
                SystemSounds.Beep.Play();
                return;
            }
            string fname0 = fileName.Substring(0, sepIdx);

            switch (fname0)
            {               
                case "DrivePack":
                    ParseDrivePackCSV(path);
                    break;
                                        
                case "Blur":
                case "4CH":
                    ParseBlurCSV(path);               
                    break;

                default:
                    SystemSounds.Beep.Play();
                    break;               
            }           
        }

        /// <summary>
        /// Lets the user pick one CSV file and hands the chosen path to ReadGeneralCVS.
        /// </summary>
        void ReadOneCSV_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog
            {
                Multiselect = false,
                Title = "Select Preset Definition File",
                DefaultExt = "csv",
                CheckFileExists = true,
                CheckPathExists = true,
                Filter = "CSV (.csv)|*.csv",
                InitialDirectory = CsvFilePath
            };
            ofd.ShowDialog();
            ReadGeneralCVS(ofd.FileName);
        }

        /// <summary>
        /// Runs ReadGeneralCVS on every .csv file directly inside the chosen folder; a cancelled
        /// folder dialog reads nothing.
        /// </summary>
        void ReadAllCSV_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "Select a folder where preset CVS files live.",
                ShowNewFolderButton = false,
                RootFolder = Environment.SpecialFolder.MyComputer,
                SelectedPath = CsvFilePath
            };
            if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // GetFiles does not search subfolders. Each file goes through its own parse, so every
            // file loads and saves the counters again.
            string[] fileNames = Directory.GetFiles(fbd.SelectedPath, "*.csv");

            foreach (String fileName in fileNames)
            {
                ReadGeneralCVS(fileName);
            }        
        }

        /// <summary>
        /// Maps the amplifier name from a Blur file's AMP row to a ParserAmpType, whose byte value
        /// is stored as AmpID. An unknown name beeps and returns ITech8K, the initial value.
        /// </summary>
        ParserAmpType LookupAmpType(string name)
        {           
            ParserAmpType pat = ParserAmpType.ITech8K;

            switch (name)
            {
                case "I-Tech HD Series":
                    pat = ParserAmpType.ITech8K;
                    break;                

                case "I-Tech 4x3500HD":                 
                    pat = ParserAmpType.ITech4x3k5;
                    break;

                default:
                    SystemSounds.Beep.Play();
                    break;
            }
            
            return pat;
        }

        /// <summary>
        /// "NONE" gives the empty speaker model. Any other text is built into a SpeakerModel and
        /// asserted to have a valid Model, and the model's hash code later serves as the stored ID.
        /// </summary>
        SpeakerModel ParseSpeaker(string name)
        {
            if (name == "NONE")
            {
                return SpeakerModels.Empty;
            }

            SpeakerModel speaker = new SpeakerModel(name);
            TelnetLog.Assert(speaker.Model != Model.Invalid);            

            return speaker;
        }

        /// <summary>
        /// Resolves a preset by preset file, preset number and channel. If an indirection row with
        /// that key exists, its PresetID is returned and nothing is read again, so a preset file
        /// shared by many CSV rows stores its values once. Otherwise the current _presetIndex
        /// becomes the id and an indirection row is added. The values are then collected, from the
        /// node through a recall and traversal or, with no node, from a dump file. _presetIndex
        /// advances only after that.
        /// </summary>
        static short GetPresetID(IPresetParser pp, string lastPresetFile, byte channelNum, byte presetNum)
        {
            // The candidate id is the current key. AddSVValueRow tags values with _presetIndex
            // during collection, so the index must not advance before collection ends.
            short presetId = _presetIndex;

            IEnumerable<PresetsDatabaseDataSet.PresetIndirectionRow> indirectionRows =
                PresetDatabase.Instance.DataSet.PresetIndirection.Where(p => p.PresetFile == lastPresetFile &&
                                                                             p.PresetNum == presetNum &&
                                                                             p.ChannelNumID == channelNum);

            PresetsDatabaseDataSet.PresetIndirectionRow indirectionRow = indirectionRows.FirstOrDefault();

            if (indirectionRow != null)
            {
                presetId = indirectionRow.PresetID;
            }
            else
            {
                PresetDatabase.Instance.DataSet.PresetIndirection.AddPresetIndirectionRow(presetId, channelNum, lastPresetFile, presetNum);

                // PresetCallback reads these static fields during the traversal, so they must be
                // set first.
                _channelNumber = channelNum;
                _presetParser = pp;

                if (pp != null)
                {
                    // The recall is bracketed by the pre-send and post-send calls, and only then
                    // is the node's state traversed, so the values read are those of the recalled
                    // preset.
                    pp.PMPresets_PreSendPreset();
                    pp.RecallPresetFromPM(presetNum);
                    pp.PMPresets_PostSendPreset();
                    pp.PMPresets_Traverse(PresetCallback);
                }
                else
                {
                    try
                    {
                        // The product name is the text between the last backslash and the first
                        // underscore. For "Folder\Prod_a.txt", the backslash is at 6 and the
                        // underscore at 11, so Substring(7, 4) gives "Prod". If the underscore
                        // comes before the last backslash, the length is negative and Substring
                        // throws into the catch.
                        int slashIdx = lastPresetFile.LastIndexOf('\\');
                        int sepIdx = lastPresetFile.IndexOf('_');
                        string productName = lastPresetFile.Substring(slashIdx + 1, sepIdx - slashIdx - 1);
                        IPresetParser dumpParser = FindPresetParserNode(productName);
                        // The dump file path is the preset file path resolved against
                        // DeviceFilePath.
                        string absPath = DeviceFilePath + lastPresetFile;
                        ParseDumpFile(dumpParser, absPath);
                    }
                    catch (Exception)
                    {
                        // Any failure during dump parsing only beeps. The indirection row stays
                        // and the index below still advances, so this preset keeps whatever values
                        // were added before the failure.
                        SystemSounds.Beep.Play();
                    }
                }

                _presetIndex++;
            }

            return presetId;
        }

        /// <summary>
        /// Empties the preset, indirection, address, value and block tables in the database and
        /// sets every counter to zero. Each table's rows are marked deleted, Update sends the
        /// deletes, and Fill reloads the now-empty table. The counter rows are zeroed, not deleted,
        /// because UpdateCounters needs exactly one row per TableID.
        /// </summary>
        void NukeDB_Click(object sender, RoutedEventArgs e)
        {
            foreach (PresetsDatabaseDataSet.PresetsRow row in PresetDatabase.Instance.DataSet.Presets)
            {
                row.Delete();
            }
            PresetDatabase.Instance.PresetTableAdapter.Update(PresetDatabase.Instance.DataSet.Presets);
            PresetDatabase.Instance.PresetTableAdapter.Fill(PresetDatabase.Instance.DataSet.Presets);

            foreach (PresetsDatabaseDataSet.PresetsDrivePackRow row in PresetDatabase.Instance.DataSet.PresetsDrivePack)
            {
                row.Delete();
            }
            PresetDatabase.Instance.PresetDrivePackTableAdapter.Update(PresetDatabase.Instance.DataSet.PresetsDrivePack);
            PresetDatabase.Instance.PresetDrivePackTableAdapter.Fill(PresetDatabase.Instance.DataSet.PresetsDrivePack);

            foreach (PresetsDatabaseDataSet.PresetsSubcompactRow row in PresetDatabase.Instance.DataSet.PresetsSubcompact)
            {
                row.Delete();
            }
            PresetDatabase.Instance.PresetsSubcompactTableAdapter.Update(PresetDatabase.Instance.DataSet.PresetsSubcompact);
            PresetDatabase.Instance.PresetsSubcompactTableAdapter.Fill(PresetDatabase.Instance.DataSet.PresetsSubcompact);

            foreach (PresetsDatabaseDataSet.PresetsVTXRow row in PresetDatabase.Instance.DataSet.PresetsVTX)
            {
                row.Delete();
            }
            PresetDatabase.Instance.PresetVTXTableAdapter.Update(PresetDatabase.Instance.DataSet.PresetsVTX);
            PresetDatabase.Instance.PresetVTXTableAdapter.Fill(PresetDatabase.Instance.DataSet.PresetsVTX);

            foreach (PresetsDatabaseDataSet.PresetIndirectionRow row in PresetDatabase.Instance.DataSet.PresetIndirection)
            {
                row.Delete();
            }
            PresetDatabase.Instance.PresetIndirectionTableAdapter.Update(PresetDatabase.Instance.DataSet.PresetIndirection);
            PresetDatabase.Instance.PresetIndirectionTableAdapter.Fill(PresetDatabase.Instance.DataSet.PresetIndirection);

            foreach (PresetsDatabaseDataSet.SVAddressesRow row in PresetDatabase.Instance.DataSet.SVAddresses)
            {
                row.Delete();
            }
            PresetDatabase.Instance.SVAddressesTableAdapter.Update(PresetDatabase.Instance.DataSet.SVAddresses);
            PresetDatabase.Instance.SVAddressesTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVAddresses);

            // The value tables are filled before deleting, so their database rows are present in
            // the DataSet to be marked deleted.
            PresetDatabase.Instance.SVValues_ITech8KTableAdapterFill();
            foreach (PresetsDatabaseDataSet.SVValues_ITech8KRow row in PresetDatabase.Instance.DataSet.SVValues_ITech8K)
            {
                row.Delete();
            }
            PresetDatabase.Instance.SVValues_ITech8KTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_ITech8K);
            PresetDatabase.Instance.SVValues_ITech8KTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_ITech8K);

            PresetDatabase.Instance.SVValues_DPDATableAdapterFill();
            foreach (PresetsDatabaseDataSet.SVValues_DPDARow row in PresetDatabase.Instance.DataSet.SVValues_DPDA)
            {
                row.Delete();
            }
            PresetDatabase.Instance.SVValues_DPDATableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_DPDA);
            PresetDatabase.Instance.SVValues_DPDATableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_DPDA);

            PresetDatabase.Instance.SVValues_VTXTableAdapterFill();
            foreach (PresetsDatabaseDataSet.SVValues_VTXRow row in PresetDatabase.Instance.DataSet.SVValues_VTX)
            {
                row.Delete();
            }
            PresetDatabase.Instance.SVValues_VTXTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_VTX);
            PresetDatabase.Instance.SVValues_VTXTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_VTX);

            PresetDatabase.Instance.SVValues_VertecTableAdapterFill();
            foreach (PresetsDatabaseDataSet.SVValues_VertecRow row in PresetDatabase.Instance.DataSet.SVValues_Vertec)
            {
                row.Delete();
            }
            PresetDatabase.Instance.SVValues_VertecTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_Vertec);
            PresetDatabase.Instance.SVValues_VertecTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_Vertec);

            PresetDatabase.Instance.SVValues_STXTableAdapterFill();
            foreach (PresetsDatabaseDataSet.SVValues_STXRow row in PresetDatabase.Instance.DataSet.SVValues_STX)
            {
                row.Delete();
            }
            PresetDatabase.Instance.SVValues_STXTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_STX);
            PresetDatabase.Instance.SVValues_STXTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_STX);

            PresetDatabase.Instance.SVValues_VRXTableAdapterFill();
            foreach (PresetsDatabaseDataSet.SVValues_VRXRow row in PresetDatabase.Instance.DataSet.SVValues_VRX)
            {
                row.Delete();
            }
            PresetDatabase.Instance.SVValues_VRXTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_VRX);
            PresetDatabase.Instance.SVValues_VRXTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_VRX);

            PresetDatabase.Instance.SVValues_VTX_FTableAdapterFill();
            foreach (PresetsDatabaseDataSet.SVValues_VTX_FRow row in PresetDatabase.Instance.DataSet.SVValues_VTX_F)
            {
                row.Delete();
            }
            PresetDatabase.Instance.SVValues_VTX_FTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_VTX_F);
            PresetDatabase.Instance.SVValues_VTX_FTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_VTX_F);

            foreach (PresetsDatabaseDataSet.BlocksRow row in PresetDatabase.Instance.DataSet.Blocks)
            {
                row.Delete();
            }
            PresetDatabase.Instance.BlocksTableAdapter.Update(PresetDatabase.Instance.DataSet.Blocks);
            PresetDatabase.Instance.BlocksTableAdapter.Fill(PresetDatabase.Instance.DataSet.Blocks);

            foreach (PresetsDatabaseDataSet.CountersRow row in PresetDatabase.Instance.DataSet.Counters)
            {
                row.Counter = 0;
            }
            PresetDatabase.Instance.CountersTableAdapter.Update(PresetDatabase.Instance.DataSet.Counters);
            PresetDatabase.Instance.CountersTableAdapter.Fill(PresetDatabase.Instance.DataSet.Counters);

            // Clears the change state left on the in-memory rows after the saves.
            PresetDatabase.Instance.DataSet.AcceptChanges();
        }

        /// <summary>
        /// Reads a drive-pack CSV: the first line is skipped. After that, a VERSION row sets the
        /// version, a row whose first non-empty cell contains a backslash names a preset file and
        /// loads it into its device, and every other row is a data row. An empty cell in a data row
        /// keeps the previous row's value. Each data row that has a preset file resolves its preset
        /// with channel 0xff and adds a PresetsDrivePack row. An exception stops the file, but rows
        /// already added are still saved.
        /// </summary>
        void ParseDrivePackCSV(string path)
        {
            // These maps turn cell text into enum values. Text that is not listed throws from the
            // indexer, which stops the file and records the line and column.
            Dictionary<string,             Throw> throwNames = new Dictionary<string, Throw>
            {
                {"ST",             Throw.ST},
                {"LT",             Throw.LT},
                {"NA",             Throw.NA},      
                {"MAIN",           Throw.MAIN},
                {"MON",            Throw.MON},
                {"SPEECH",         Throw.SPEECH}
            };

            Dictionary<string, Crossover> crossovers = new Dictionary<string, Crossover>
            {
                {"3WX",     Crossover.W3X},
                {"X",       Crossover.X},
                {"60",      Crossover.x_60},
                {"80",      Crossover.x_80},
                {"2WX",     Crossover.W2X},   
                {"2W",      Crossover.W2},
                {"DF",      Crossover.DF},
                {"100",     Crossover.x_100},
                {"120",     Crossover.x_120},
                {"3W60",    Crossover.W3x_60},
                {"3W80",    Crossover.W3x_80},
                {"NONE",    Crossover.None}
            };

            Dictionary<string, ParserCardioid> cardioids = new Dictionary<string, ParserCardioid>
            {
                {"NONE",         ParserCardioid.None},
                {"CX FRONT",     ParserCardioid.CX_Front},
                {"CX REAR",      ParserCardioid.CX_Rear}
            };

            Dictionary<string, ParserBandpass> bandpass = new Dictionary<string, ParserBandpass>
            {
                {"LMH",          ParserBandpass.LMH},
                {"SUB",          ParserBandpass.SUB}
            };

            UpdateCounters();
            // Drive-pack values always go to the DPDA value table.
            _currentValueTable = ParserValueTable.DPDA;

            int lineCounter = 0;
            int colCounter = 0;

            try
            {
                try
                {
                    // Name-change checking is set to None for the length of the parse; the finally
                    // block restores the default settings even when parsing throws.
                    Utilities.VerifyNameChange.NameChangeSetting = Utilities.VerifyNameChange.NameChangeType.None;

                    using (StreamReader file = new StreamReader(File.OpenRead(path)))
                    {
                        string line;
                        // These are the starting values for the carried-over fields. A data row
                        // overwrites a field only where its cell is non-empty, so values persist
                        // from row to row.
                        byte version = 42;
                        SpeakerModel speaker = SpeakerModels.VT4889;
                        SpeakerModel sub = SpeakerModels.Empty;
                        Throw throwPos = Throw.LT;
                        Crossover crossover = Crossover.None;
                        ParserCardioid rearCardioid = ParserCardioid.None;
                        ParserBandpass bandpassRange = ParserBandpass.LMH;
                        string presetName = @"NONE";
                        string productName = "NONE";
                        IPresetParser pp = null;

                        // The first line is treated as a header and never parsed.
                        file.ReadLine(); 
                        lineCounter++;
                        while ((line = file.ReadLine()) != null)
                        {
                            lineCounter++;
                            var cols = line.Split(',');

                            // check and see if row is empty.
                            var col0 = cols.FirstOrDefault(col => !string.IsNullOrEmpty(col));
                            // A row whose cells are all empty is skipped.
                            if (col0 == null)
                            {
                                continue;
                            }

                            if (col0 == "VERSION")
                            {
                                // The second cell must parse as a byte; the version applies to
                                // every data row after it.
                                version = Byte.Parse(cols[1]);
                            }
                            else if (col0.Contains('\\'))
                            {                        
                                // col0 is the first non-empty cell, which need not be column 0.
                                // The whole path also becomes the indirection key for later rows.
                                presetName = col0;
                                
                                // need product name to lookup node. 
                                int dotVtx = col0.LastIndexOf(".");
                                // The product name sits between the last two dots of the path. For
                                // "Dir\name.Prod.ext", the last dot precedes "ext", the text
                                // before it is "Dir\name.Prod", and the part after its last dot is
                                // "Prod".
                                string noFname = col0.Substring(0, dotVtx);
                                int dotBlue = noFname.LastIndexOf(".");
                                noFname = noFname.Substring(dotBlue + 1, dotVtx - dotBlue - 1);                           
                                pp = FindPresetParserNode(noFname);
                                Node node = pp as Node;
                                TelnetLog.Assert(node != null);
                                  
                                // lets load it up here and get this party started. 
                                string absPath = DeviceFilePath + col0;
                                if (File.Exists(absPath))
                                {
                                    // Loading the file into the matched node sets the state that
                                    // later GetPresetID calls recall and traverse for this preset
                                    // file.
                                    node.LoadXml(absPath);
                                }                         
                                else
                                {
                                    SystemSounds.Exclamation.Play();
                                }

                                continue;
                            }
                            else
                            {
                                // colCounter records which field was being read, so the error
                                // message can name the failing column.
                                colCounter=1;
                                if (!string.IsNullOrEmpty(cols[(int)ControlTypes.SPEAKER]))
                                {
                                    speaker = ParseSpeaker(cols[(int)ControlTypes.SPEAKER]);
                                }
                                
                                colCounter=2;
                                if (!string.IsNullOrEmpty(cols[(int)ControlTypes.SUB]))
                                {
                                   sub = ParseSpeaker(cols[(int)ControlTypes.SUB]);
                                }

                                colCounter=3;
                                if (!string.IsNullOrEmpty(cols[(int)ControlTypes.THROW]))
                                {
                                    throwPos = throwNames[cols[(int)ControlTypes.THROW]];
                                }

                                colCounter=4;
                                if (!string.IsNullOrEmpty(cols[(int)ControlTypes.CROSSOVER]))
                                {
                                    crossover = crossovers[cols[(int)ControlTypes.CROSSOVER]];
                                }

                                colCounter=5;
                                if (!string.IsNullOrEmpty(cols[(int)ControlTypes.CARDIOID]))
                                {
                                    rearCardioid = cardioids[cols[(int)ControlTypes.CARDIOID]];
                                }

                                colCounter=6;
                                if (!string.IsNullOrEmpty(cols[(int)ControlTypes.BANDPASS]))
                                {
                                    bandpassRange = bandpass[cols[(int)ControlTypes.BANDPASS]];
                                }

                                colCounter=7;
                                // A preset number is required on every data row; an empty or
                                // non-byte cell throws.
                                byte presetNum = Byte.Parse(cols[(int)ControlTypes.PRESETNUM]);
                                colCounter=8;
                                if (!string.IsNullOrEmpty(cols[(int)ControlTypes.PRODUCTNAME]))
                                {
                                    productName = cols[(int)ControlTypes.PRODUCTNAME];
                                }

                                colCounter=9;
                                if (!string.IsNullOrEmpty(cols[(int)ControlTypes.EQ_FILE]))
                                {
                                    // An EQ_FILE cell ending in ".txt" replaces presetName, so
                                    // that file becomes the indirection key for this row and for
                                    // later rows.
                                    if (cols[(int)ControlTypes.EQ_FILE].EndsWith(".txt"))
                                    {
                                        presetName = cols[(int)ControlTypes.EQ_FILE];
                                    }
                                }

                                // Data rows read before any preset file is named carry the "NONE"
                                // marker and add nothing.
                                if (presetName != "NONE")
                                {
                                    // The speaker and sub are stored as their GetHashCode values;
                                    // the other choices are stored as their enum byte values.
                                    int modelSpeakerId = speaker.GetHashCode();
                                    int modelSubId = sub.GetHashCode();
                                    byte throwId = (byte)throwPos;
                                    byte crossoverId = (byte)crossover;
                                    byte cardioidId = (byte)rearCardioid;
                                    byte bandpassId = (byte)bandpassRange;

                                    // Passing 0xff as the channel makes PresetCallback accept
                                    // state variables from every channel.
                                    short presetId = GetPresetID(pp, presetName, 0xff, presetNum);

                                    // This only checks for an existing row with the same speaker,
                                    // sub, throw, crossover, cardioid, bandpass and version. A
                                    // match plays a sound and asserts, and the row below is still
                                    // added.
                                    DeletePresetDrivePack(modelSpeakerId, modelSubId, 
                                                          throwId, crossoverId, cardioidId, bandpassId, version);

                                    PresetDatabase.Instance.DataSet.PresetsDrivePack.AddPresetsDrivePackRow(presetId, 
                                                                                                            modelSpeakerId, modelSubId,
                                                                                                            throwId, crossoverId, cardioidId, bandpassId,
                                                                                                            version, productName,     
                                                                                                            _presetDummyIndex);
                                    
                                    // Each added row used the current preset-row key, so it
                                    // advances for the next row.
                                    _presetDummyIndex++;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The message combines lineCounter, the last colCounter (which is not reset
                    // between rows) and the exception text.
                    var message = new StringBuilder();
                    message.Append("Error at line ");
                    message.Append(lineCounter.ToString());
                    message.Append(" column ");
                    message.Append(colCounter.ToString());
                    message.Append(" ");
                    message.Append(e);

                    SystemSounds.Exclamation.Play();
                }
            }
            finally
            {
                Utilities.VerifyNameChange.ResetDefaultSettings();
            }

            // PresetsDrivePack is saved here because UpdateDatabase does not save it;
            // UpdateDatabase then saves the value tables and the counters.
            PresetDatabase.Instance.PresetDrivePackTableAdapter.Update(PresetDatabase.Instance.DataSet.PresetsDrivePack);
            PresetDatabase.Instance.PresetDrivePackTableAdapter.Fill(PresetDatabase.Instance.DataSet.PresetsDrivePack);

            UpdateDatabase();
        }
            

        /// <summary>
        /// Looks for a PresetsDrivePack row with the same seven key values. If one exists, it plays
        /// an exclamation and asserts; it removes nothing.
        /// </summary>
        void DeletePresetDrivePack(int speakerId, int subId,
                                   int throwId, int crossoverId, int cardioidId, int bandpassId, int versionId)
        {
            bool testfail = PresetDatabase.Instance.DataSet.PresetsDrivePack.Where
            (
                p => p.SpeakerID == speakerId &&
                     p.SubID == subId &&
                     p.ThrowID == throwId &&
                     p.CrossoverID == crossoverId &&
                     p.CardioidID == cardioidId &&
                     p.BandpassID == bandpassId &&
                     p.VersionID == versionId
            ).Any();

            if(testfail)
            {
                SystemSounds.Exclamation.Play();

                TelnetLog.Assert(false);
            }
        }

        /// <summary>
        /// Reads a Blur-format CSV. The first line is skipped, and the second must be an AMP row
        /// whose second cell names the amplifier; that name picks both the node and the amp type
        /// for the whole file. Later rows can reset the preset file with NONE, switch the value
        /// table with TABLE, name a preset file that is loaded into the node, or give data: six
        /// carried-over fields, then channel, preset number and product name in columns 6 to 8.
        /// Each data row adds a PresetsVTX row.
        /// </summary>
        void ParseBlurCSV(string path)
        {
            Dictionary<string, ParserBandpass> bandpass = new Dictionary<string, ParserBandpass>
            {
                {"HF",          ParserBandpass.HF},
                {"MF",          ParserBandpass.MF},
                {"LF",          ParserBandpass.LF},
                {"SUB",         ParserBandpass.SUB},
                {"MH",          ParserBandpass.MH},
                {"LO",          ParserBandpass.LO},
                {"LMH",         ParserBandpass.LMH}
            };

            Dictionary<string, Throw> throwNames = new Dictionary<string, Throw>
            {
                {"ST",             Throw.ST},
                {"LT",             Throw.LT},
                {"XLT",            Throw.EXLT},
                {"ST 1X",          Throw.ST1X},
	            {"ST 2X",          Throw.ST2X},
	            {"ST 3X",          Throw.ST3X},
	            {"LT 1X",          Throw.LT1X},
	            {"LT 2X",          Throw.LT2X},
	            {"LT 3X",          Throw.LT3X},
                {"MON",            Throw.MON},
                {"NF",             Throw.NF}, 
                {"NA",             Throw.NA},    
            };

            Dictionary<string, Crossover> crossovers = new Dictionary<string, Crossover>
            {
                {"NONE",    Crossover.None},
                {"X",       Crossover.X},
                {"60",      Crossover.x_60},
                {"80",      Crossover.x_80},
                {"3WX",     Crossover.W3X},
                {"3W60",    Crossover.W3x_60},
                {"3W80",    Crossover.W3x_80},
	            {"3W120",   Crossover.W3x_120},
                {"DF",      Crossover.DF},
                {"120",     Crossover.x_120},
                {"160",     Crossover.x_160},
                {"300",     Crossover.x_300},
                {"60-120",  Crossover.x_60_120},
                {"60-160",  Crossover.x_60_160},
	            {"60-300",  Crossover.x_60_300},
	            {"FULLRANGE",    Crossover.None},	
	            {"2W",      Crossover.W2_Blur}	         
            };

            Dictionary<string, ParserCardioid> cardioids = new Dictionary<string, ParserCardioid>
            {
                {"NONE",         ParserCardioid.None},
                {"CX FRONT",     ParserCardioid.CX_Front},
	            {"C1 REAR",      ParserCardioid.C1_Rear},
                {"C2 REAR",      ParserCardioid.C2_Rear},
                {"C3 REAR",      ParserCardioid.C3_Rear},
                {"CX REAR",      ParserCardioid.CX_Rear}
            };

            // The value table is not reset here, so until a TABLE row appears, values go to the
            // table left from the previous parse.
            UpdateCounters();

            int lineCounter = 0;
            int colCounter = 0;

            try
            {   
                try
                {
                    Utilities.VerifyNameChange.NameChangeSetting = Utilities.VerifyNameChange.NameChangeType.None;

                    using (StreamReader file = new StreamReader(File.OpenRead(path)))
                    {
                        SpeakerModel speaker = SpeakerModels.VT4889;
                        SpeakerModel sub = SpeakerModels.Empty;
                        Throw throwPos = Throw.NA;
                        Crossover crossover = Crossover.None;
                        ParserCardioid rearCardioid = ParserCardioid.None;
                        ParserBandpass bandpassRange = ParserBandpass.HF;
                        string productName = "NONE";
                        string presetName = @"NONE";

                        string line;
                        file.ReadLine();
                        lineCounter++;
                        // The second line is read without a null check, so a file with fewer than
                        // two lines throws into the catch.
                        line = file.ReadLine();
                        lineCounter++;

                        var cols = line.Split(',');

                        TelnetLog.Assert(cols[0]==@"AMP");

                        // pp can be null when no device matches the AMP name; GetPresetID then
                        // reads a dump file instead of recalling presets on the node.
                        var pp = FindPresetParserNode(cols[1]);
                        var n = pp as Node;

                        ParserAmpType parserAmpType = LookupAmpType(cols[1]);

                        while ((line = file.ReadLine()) != null)
                        {
                            lineCounter++;
                            cols = line.Split(',');

                            // check and see if row is empty.
                            var col0 = cols.FirstOrDefault(col => !string.IsNullOrEmpty(col));
                            if (col0 == null)
                            {
                                continue;
                            }

                            // A NONE row puts back the marker that makes later data rows add
                            // nothing, until another preset file row appears. It also plays a
                            // sound.
                            if (cols[0] == "NONE")
                            {
                                presetName = cols[0];
                                SystemSounds.Hand.Play();
                            }
                            else if (cols[0] == "TABLE")
                            {
                                // The TABLE row's second cell must be a ParserValueTable member
                                // name, or Enum.Parse throws. The table applies to presets first
                                // collected after this row and is recorded as ValueTableID on each
                                // row.
                                _currentValueTable = (ParserValueTable) Enum.Parse(typeof (ParserValueTable), cols[1]);
                            }
                            else if (col0.Contains('\\'))
                            {
                                presetName = col0;

                                // lets load it up here and get this party started. 
                                string absPath = DeviceFilePath + col0;
                                if (File.Exists(absPath))
                                {
                                    // The preset file is loaded into the amplifier node found from
                                    // the AMP row, not a node matched per row as in the drive-pack
                                    // format.
                                    n.LoadXml(absPath);
                                }
                                else
                                {
                                    System.Media.SystemSounds.Exclamation.Play();
                                }
                            }
                            else
                            {
                                colCounter=1;
                                if (!string.IsNullOrEmpty(cols[(int) ControlTypes.SPEAKER]))
                                {
                                    speaker = ParseSpeaker(cols[(int) ControlTypes.SPEAKER]);
                                }

                                colCounter=2;
                                if (!string.IsNullOrEmpty(cols[(int) ControlTypes.SUB]))
                                {
                                    sub = ParseSpeaker(cols[(int) ControlTypes.SUB]);
                                }

                                colCounter=3;
                                if (!string.IsNullOrEmpty(cols[(int) ControlTypes.THROW]))
                                {
                                    throwPos = throwNames[cols[(int) ControlTypes.THROW]];
                                }

                                colCounter=4;
                                if (!string.IsNullOrEmpty(cols[(int) ControlTypes.CROSSOVER]))
                                {
                                    crossover = crossovers[cols[(int) ControlTypes.CROSSOVER]];
                                }

                                colCounter=5;
                                if (!string.IsNullOrEmpty(cols[(int) ControlTypes.CARDIOID]))
                                {
                                    rearCardioid = cardioids[cols[(int) ControlTypes.CARDIOID]];
                                }

                                colCounter=6;
                                if (!string.IsNullOrEmpty(cols[(int) ControlTypes.BANDPASS]))
                                {
                                    bandpassRange = bandpass[cols[(int) ControlTypes.BANDPASS]];
                                }                                

                                colCounter=7;
                                // The channel is read from fixed column 6 and is asserted to lie
                                // from 1 to 4.
                                byte channelNum = Byte.Parse(cols[6]);
                                TelnetLog.Assert(channelNum >= 1 && channelNum <= 4);

                                colCounter=8;
                                byte presetNum = Byte.Parse(cols[7]);

                                colCounter=9;
                                if (!string.IsNullOrEmpty(cols[8]))
                                {
                                    productName = cols[8];
                                }

                                // Data rows with no preset file named add nothing.
                                if (presetName != "NONE")
                                {
                                    byte modelAmpId = (byte) parserAmpType;
                                    int modelSpeakerId = speaker.GetHashCode();
                                    int modelSubId = sub.GetHashCode();
                                    byte throwId = (byte)throwPos;
                                    byte cardioidId = (byte)rearCardioid;
                                    byte crossoverId = (byte)crossover;
                                    byte bandpassId = (byte) bandpassRange;
                                    byte valueTableId = (byte)_currentValueTable;

                                    // The channel is part of the indirection key, so the same
                                    // preset file and number on two channels are collected twice,
                                    // each filtered to its own channel.
                                    short presetId = GetPresetID(pp, presetName, channelNum, presetNum);
                                    // This only checks the PresetsVTX key, which includes the amp
                                    // and the channel, for duplicates; the row below is added
                                    // either way.
                                    DeleteBlurPreset(modelAmpId, modelSpeakerId, modelSubId, throwId, crossoverId, cardioidId, bandpassId, channelNum);
                                    PresetDatabase.Instance.DataSet.PresetsVTX.AddPresetsVTXRow(presetId, modelAmpId,
                                                                                            modelSpeakerId, modelSubId,
                                                                                            throwId, crossoverId,
                                                                                            cardioidId, bandpassId,
                                                                                            channelNum, productName,
                                                                                            valueTableId,
                                                                                            _presetDummyIndex);
                                    _presetDummyIndex++;
                                }
                            }

                        }
                    }
                }
                catch (Exception e)
                {
                    var message = new StringBuilder();
                    message.Append("Error at line ");
                    message.Append(lineCounter.ToString());
                    message.Append(" column ");
                    message.Append(colCounter.ToString());
                    message.Append(" ");
                    message.Append(e);

                    SystemSounds.Exclamation.Play(); 
                }
            }
            finally           
            {
                Utilities.VerifyNameChange.ResetDefaultSettings();
            }

            // PresetsVTX is saved here because UpdateDatabase does not include it.
            PresetDatabase.Instance.PresetVTXTableAdapter.Update(PresetDatabase.Instance.DataSet.PresetsVTX);
            PresetDatabase.Instance.PresetVTXTableAdapter.Fill(PresetDatabase.Instance.DataSet.PresetsVTX);

            UpdateDatabase();
        }

        /// <summary>
        /// Looks for a PresetsVTX row with the same amp, speaker, sub, throw, crossover, cardioid,
        /// bandpass and channel. If one exists, it plays an exclamation and asserts; nothing is
        /// removed.
        /// </summary>
        void DeleteBlurPreset(int ampId, int speakerId, int subId,
                              int throwId, int crossoverId, int cardioidId, int bandpassId, int channelNum)
        {
            bool testfail = PresetDatabase.Instance.DataSet.PresetsVTX.Where
                (
                    p => p.AmpID == ampId &&
                    p.SpeakerID == speakerId &&
                    p.SubID == subId &&
                    p.ThrowID == throwId &&
                    p.CrossoverID == crossoverId &&
                    p.CardioidID == cardioidId &&
                    p.BandpassID == bandpassId &&
                    p.ChannelNumID==channelNum
                ).Any();

            if (testfail)
            {
                SystemSounds.Exclamation.Play();

                TelnetLog.Assert(false);
            }
        }

        /// <summary>
        /// Copies each counter row into its static key field so new rows continue after the stored
        /// keys. Single throws if any of the six TableIDs is missing or duplicated. All keys except
        /// the value-row key are narrowed to short.
        /// </summary>
        void UpdateCounters()
        {
            PresetsDatabaseDataSet.CountersRow counterRow = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == PresetsCounter);
            _presetIndex = (short)counterRow.Counter;

            counterRow = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == BlockIDCounter);
            _blockIdIndex = (short)counterRow.Counter;

            counterRow = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == BlockDummyCounter);
            _blockDummyIndex = (short)counterRow.Counter;

            counterRow = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == PresetDummyCounter);
            _presetDummyIndex = (short)counterRow.Counter;

            counterRow = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == SvAddressCounter);
            _svAddressIndex = (short)counterRow.Counter;

            counterRow = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == SvValuesCounter);
            _svValuesIndex = counterRow.Counter;
        }

        /// <summary>
        /// Saves the address, value, block and indirection tables with Update followed by Fill,
        /// which reloads each one. It then writes the six static keys into their counter rows and
        /// saves the counters, and AcceptChanges clears the remaining change state. The preset
        /// tables are saved by the callers, not here.
        /// </summary>
        void UpdateDatabase()        
        {
            PresetDatabase.Instance.SVAddressesTableAdapter.Update(PresetDatabase.Instance.DataSet.SVAddresses);
            PresetDatabase.Instance.SVAddressesTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVAddresses);

            PresetDatabase.Instance.SVValues_ITech8KTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_ITech8K);
            PresetDatabase.Instance.SVValues_ITech8KTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_ITech8K);

            PresetDatabase.Instance.SVValues_DPDATableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_DPDA);
            PresetDatabase.Instance.SVValues_DPDATableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_DPDA);

            PresetDatabase.Instance.SVValues_VTXTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_VTX);
            PresetDatabase.Instance.SVValues_VTXTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_VTX);

            PresetDatabase.Instance.SVValues_VertecTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_Vertec);
            PresetDatabase.Instance.SVValues_VertecTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_Vertec);

            PresetDatabase.Instance.SVValues_STXTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_STX);
            PresetDatabase.Instance.SVValues_STXTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_STX);

            PresetDatabase.Instance.SVValues_VRXTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_VRX);
            PresetDatabase.Instance.SVValues_VRXTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_VRX);

            PresetDatabase.Instance.SVValues_VTX_FTableAdapter.Update(PresetDatabase.Instance.DataSet.SVValues_VTX_F);
            PresetDatabase.Instance.SVValues_VTX_FTableAdapter.Fill(PresetDatabase.Instance.DataSet.SVValues_VTX_F);

            PresetDatabase.Instance.BlocksTableAdapter.Update(PresetDatabase.Instance.DataSet.Blocks);
            PresetDatabase.Instance.BlocksTableAdapter.Fill(PresetDatabase.Instance.DataSet.Blocks);

            PresetDatabase.Instance.PresetIndirectionTableAdapter.Update(PresetDatabase.Instance.DataSet.PresetIndirection);
            PresetDatabase.Instance.PresetIndirectionTableAdapter.Fill(PresetDatabase.Instance.DataSet.PresetIndirection);

            // The counters are written after the data rows, so the stored keys are the ones just
            // past the rows that were saved.
            PresetsDatabaseDataSet.CountersRow presetsCounterRow = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == PresetsCounter);
            presetsCounterRow.Counter = _presetIndex;

            PresetsDatabaseDataSet.CountersRow blockIDCounter = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == BlockIDCounter);
            blockIDCounter.Counter = _blockIdIndex;

            PresetsDatabaseDataSet.CountersRow blockDummyCounter = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == BlockDummyCounter);
            blockDummyCounter.Counter = _blockDummyIndex;

            PresetsDatabaseDataSet.CountersRow svAddrCounter = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == SvAddressCounter);
            svAddrCounter.Counter = _svAddressIndex;

            PresetsDatabaseDataSet.CountersRow svValuesCounter = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == SvValuesCounter);
            svValuesCounter.Counter = _svValuesIndex;

            PresetsDatabaseDataSet.CountersRow presetDummyCounter = PresetDatabase.Instance.DataSet.Counters.Single(n => n.TableID == PresetDummyCounter);
            presetDummyCounter.Counter = _presetDummyIndex;

            PresetDatabase.Instance.CountersTableAdapter.Update(PresetDatabase.Instance.DataSet.Counters);
            PresetDatabase.Instance.CountersTableAdapter.Fill(PresetDatabase.Instance.DataSet.Counters);

            PresetDatabase.Instance.DataSet.AcceptChanges();
        }		

        /// <summary>
        /// Writes the selected node's state variables to a text file, in the format ParseDumpFile
        /// reads: a NODE line, then for each channel a CHANNEL line and one line per non-default
        /// variable. Channels are numbered from 0 up to and including NumberOfChannels. So the
        /// default of 2 writes sections 0, 1 and 2, a DPDA amp writes up to 3, and the four-channel
        /// product name writes up to 4.
        /// </summary>
        void DebugPreset_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedNode == null)
            {
                SystemSounds.Beep.Play();
                return;
            }

            System.Windows.Forms.OpenFileDialog sfd = new System.Windows.Forms.OpenFileDialog
            {
                Multiselect = false,
                Title = "Select File to Dump Preset to",
                DefaultExt = "txt",
                CheckFileExists = false,
                CheckPathExists = true,
                InitialDirectory = PresetsDumpPath,
                Filter = "Text (.txt)|*.txt"
            };

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The writer is stored in the static field so the static DebugCallback can write
                // through it during the traversals below.
                _textWriter = new StreamWriter(sfd.FileName);
                // The parser is set here because DebugCallback queries it for each variable's
                // processing type.
                _presetParser = _selectedNode as IPresetParser;
                _textWriter.WriteLine("<<NODE " + _selectedNode.Address + " >>>");

                SpeakerModel
                    amp = new SpeakerModel(_selectedNode.ProductName);

                int NumberOfChannels = 2;
                if (amp.IsDPDA)
                {
                    NumberOfChannels = 3;
                }
                else if (_selectedNode.ProductName == "I-Tech 4x3500HD" || _selectedNode.ProductName == "I-Tech 4x3500 HD")
                {
                    NumberOfChannels = 4;
                }

                for (_channelNumber = 0; _channelNumber <= NumberOfChannels; _channelNumber++)
                {
                    _textWriter.WriteLine("");
                    _textWriter.WriteLine("<<CHANNEL " + _channelNumber + ">>");
                    _textWriter.WriteLine("");

                    if (_presetParser != null)
                    {
                        // Every channel pass traverses every variable; DebugCallback keeps only
                        // those whose channel equals the loop's current _channelNumber.
                        _presetParser.PMPresets_Traverse(DebugCallback);
                    }
                }

                _textWriter.WriteLine("");
                _textWriter.Flush();
                _textWriter.Close();
                // The field is cleared so no callback can write to the closed writer.
                _textWriter = null;

            }
        }

        /// <summary>
        /// Writes one dump line, "obj sv @ [b2.b1.b0] id processing value", for a variable whose
        /// channel exactly matches _channelNumber; channel 0 is not treated as a wildcard here. A
        /// variable equal to its default writes nothing. A block writes its header ending in "# n",
        /// where n is the length of the Base64 text, and the Base64 text follows on the next lines.
        /// </summary>
        static void DebugCallback(TELTANEX.VALRIBEX.Storage.Object obj, StateVariable sv, byte channel)
        {
            if (channel != _channelNumber)
            {
                return;
            }

            StringBuilder str = new StringBuilder();
            str.Append(obj.Name);
            str.Append(" ");
            str.Append(sv.Name);

            FourByte fb = new FourByte();
            // The address is written through FourByte's b2, b1 and b0 fields, and ParseDumpFile
            // sets the same three fields to rebuild the address.
            fb.uval = obj.Address;

            str.Append(" @ [");
            str.Append(fb.b2);
            str.Append(".");
            str.Append(fb.b1);
            str.Append(".");
            str.Append(fb.b0);
            str.Append("] ");
            str.Append(sv.ID);
            str.Append(" ");

            ProcessingType processing = _presetParser.PMPresets_ProcessingType(obj, sv);                
            str.Append(processing.ToString());
            str.Append(" ");

            // Returning before any write means default values leave no line in the dump, so
            // reading the dump back adds no value rows for them.
            if (sv.Value.Equals(sv.DefaultValue))
            {
                return;
            }

            string vstr;

            if (sv.DataType == eSvValueTypes.Block || sv.DataType == eSvValueTypes.Block2)
            {
                // InsertLineBreaks splits the text into lines of 76 characters joined by CRLF. The
                // length written below counts those line breaks, and ParseDumpFile relies on that
                // count.
                vstr = Convert.ToBase64String((byte[])sv.Value, Base64FormattingOptions.InsertLineBreaks);

                // dump the name and length and go...
                str.Append("# ");
                str.Append(vstr.Length);

                _textWriter.WriteLine(str.ToString());

                _textWriter.WriteLine(vstr);
            }
            else
            {
                str.Append(sv.Value);
                _textWriter.WriteLine(str.ToString());
            }
        }

        /// <summary>
        /// Writes an empty line and then the block's Base64 text, in the same line-broken form as
        /// DebugCallback.
        /// </summary>
        static void DebugWriteBlock(StateVariable sv)
        {
            _textWriter.WriteLine();
            var sys = Convert.ToBase64String((byte[])sv.Value, Base64FormattingOptions.InsertLineBreaks);
            _textWriter.WriteLine(sys);
        }


        /// <summary>
        /// Adds the values in a chosen dump file to the in-memory tables, for the selected node,
        /// using the current static keys and value table. Nothing here saves the rows or loads the
        /// counters.
        /// </summary>
        void EatDump_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedNode == null)
            {
                SystemSounds.Beep.Play();
                return;
            }

            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog
            {
                Multiselect = false,
                Title = "Select file to read preset from:",
                DefaultExt = "txt",
                CheckFileExists = true,
                CheckPathExists = true,
                InitialDirectory = PresetsDumpPath,
                Filter = "Text (.txt)|*.txt"
            };

            var result = ofd.ShowDialog();

            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            IPresetParser pp = _selectedNode as IPresetParser;

            if (pp != null)
            {
                // The selected node supplies the state variables that LookupSV resolves; a node
                // that is not a preset parser reads nothing.
                ParseDumpFile(pp, ofd.FileName);                
            }
        }

        /// <summary>
        /// Parses a dump file one line at a time. It skips blank lines and NODE lines, and a
        /// CHANNEL line sets _channelNumber. Every other line is a variable line: the address, ID
        /// and processing type locate the variable and its address row, and the value becomes a
        /// value row. A value starting with '#' is Base64 block data, "$" means null, and anything
        /// else is stored as text.
        /// </summary>
        static void ParseDumpFile(IPresetParser pp, string path)
        {           
            FourByte fb = new FourByte();

            StreamReader file = new StreamReader(path);
            string line;
            int lineCounter = 0;
            while ((line = file.ReadLine()) != null)
            {
                lineCounter++;
                if (String.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                if (line[0] == '<' && line[1] == '<' && line[2] == 'C')
                {
                    // Index 10 is the character after "<<CHANNEL ", so "<<CHANNEL 2>>" gives
                    // channel 2; only a single-digit channel is read.
                    string num = new string(line[10], 1);
                    _channelNumber = Byte.Parse(num);
                    continue;
                }

                if (line.StartsWith("<<NODE"))
                {
                    continue;
                }

                // For "A B @ [1.2.3] 17 NotRecalled 42", the text after '@' is "[1.2.3] 17
                // NotRecalled 42". The address text is "1.2.3", the ID is 17, the processing type
                // is NotRecalled and the value is "42".
                int index = line.IndexOf('@');

                string subLine = line.Substring(index + 2); // Add to remove the space
                index = subLine.IndexOf(']');
                string addrByteStr = subLine.Substring(1, index - 1);
                string[] addrBytes = addrByteStr.Split('.');

                // The three address parts go back into the same FourByte fields DebugCallback read
                // them from, which rebuilds the object address.
                fb.b2 = byte.Parse(addrBytes[0]);
                fb.b1 = byte.Parse(addrBytes[1]);
                fb.b0 = byte.Parse(addrBytes[2]);

                uint objAddr = fb.uval;

                subLine = subLine.Substring(index + 2);
                index = subLine.IndexOf(' ');

                string svId = subLine.Substring(0, index);
                ushort id = ushort.Parse(svId);

                subLine = subLine.Substring(index + 1);
                index = subLine.IndexOf(' ');

                string processingStr = subLine.Substring(0, index);
                // The processing name must be a ProcessingType member name, or Enum.Parse throws.
                ProcessingType processing 
                        = (ProcessingType)Enum.Parse(typeof(ProcessingType), processingStr);

                // The variable is looked up on the node only to supply its ID and data type to the
                // address key.
                StateVariable sv = LookupSV(pp, objAddr, id);

                short svAddr = LookupSVAddress((int)objAddr, sv, processing );

                string svValue = subLine.Substring(index + 1);
                if (svValue[0] == '#')
                {
                    TelnetLog.Assert(sv.DataType == eSvValueTypes.Block || sv.DataType == eSvValueTypes.Block2);
                    // A header value "# 138" becomes "138" after dropping the marker and the
                    // space.
                    svValue = svValue.Substring(2);
                    int length = int.Parse(svValue);

                    // A block header whose length is 0 adds no value row at all.
                    if (length != 0)
                    {
                        StringBuilder sb = new StringBuilder();
                        int total = 0;

                        // Base64 lines are collected until their length, with the line breaks
                        // between them, reaches n.
                        do
                        {
                            // For a 100-byte block the Base64 text is 136 characters: a
                            // 76-character line, CRLF, then 60 characters, so n is 138. The first
                            // line brings total to 76. The second adds 2 for the break and 60 for
                            // the text, giving 138, and the loop stops.
                            lineCounter++;
                            line = file.ReadLine();
                            line = line.TrimEnd('\r', '\n');
                            if (total > 0)
                            {
                                total += "\r\n".Length;
                            }
                            sb.Append(line);

                            total += line.Length;
                        } while ( total < length );

                        string allLines = sb.ToString();

                        // The lines were joined without their breaks, so this decodes the
                        // continuous Base64 text back into the block's bytes.
                        byte[] blockBytes = Convert.FromBase64String(allLines);

                        if (blockBytes.Length == 0)
                        {
                            AddSVValueRow(svAddr, null);
                        }
                        else
                        {
                            AddBlockData(svAddr, blockBytes);
                        }
                    }
                }
                else if (svValue == "$")
                {
                    // "$" marks a stored null, the same marker used for default or empty values.
                    AddSVValueRow(svAddr, null);
                }
                else
                {
                    // Any other value text is stored unchanged.
                    AddSVValueRow(svAddr, svValue);
                }
            }
        }


        /// <summary>
        /// Object address 0 selects the variable from the node manager's own state variables. Any
        /// other address selects an object in the node's first virtual device, and the variable is
        /// taken by ID from that object.
        /// </summary>
        static StateVariable LookupSV(IPresetParser pp, uint objAddr, ushort SVID)
        {
            Node n = pp as Node;
            StateVariable sv = null;

            if (objAddr == 0)
            {
                sv = n.NodeManager.StateVariables[SVID];
            }
            else
            {                                
                VirtualDevice vdc = n.VirtualDevices[0];
                TELTANEX.VALRIBEX.Storage.Object obj = vdc.Objects[objAddr];
                sv = obj.StateVariables[SVID];
            }

            return sv;
        }						

        /// <summary>
        /// Closes the dialog window.
        /// </summary>
        void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
