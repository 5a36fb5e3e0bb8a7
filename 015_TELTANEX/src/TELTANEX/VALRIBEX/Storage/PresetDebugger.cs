/*
 * Writes a readable text dump of a preset to a file the user picks, with one section per channel.
 * DebugPreset stores the parser and opens the writer in static fields, then traverses the preset
 * once per channel. DebugCallback is invoked by that traversal for each state variable, reuses
 * those fields, and writes only records whose channel matches the current pass. Because this state
 * is static and shared, DebugCallback can work only while DebugPreset is running.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Foundation;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public static class PresetDebugger
    {
        private const string PresetsDumpPath = @"C:\_PresetDebug_";
        private static TextWriter _textWriter = null;
        private static StringBuilder _sb = new StringBuilder();
        private static byte _channelNumber;
        private static FourByte _fb = new FourByte();
        private static IPresetParser _presetParser;

        public static void DebugPreset(IPresetParser ppNode)
        {
            OpenFileDialog fileDialog = new OpenFileDialog()
            {
                Multiselect = false,
                Title = "Select File to Dump Preset to",
                DefaultExt = "txt",
                CheckFileExists = false,
                CheckPathExists = true,
                InitialDirectory = PresetsDumpPath,
                Filter = "Text (.txt)|*.txt"
            };

            // Cancelling the dialog returns before any static field is set or any file is opened.
            DialogResult result = fileDialog.ShowDialog();
            if(result != DialogResult.OK)
                return;

            _presetParser = ppNode;
            Node node = ppNode as Node;
            _textWriter = new StreamWriter(fileDialog.FileName);
            SpeakerModel speakerModel = new SpeakerModel(node.ProductName);

            // The loop runs from 0 up to maxChannels inclusive, so 2 gives three passes (channels
            // 0, 1 and 2), a DPDA model gives four, and the two listed product names give five.
            int maxChannels = 2;
            if(speakerModel.IsDPDA)
                maxChannels = 3;
            else if(node.ProductName == "I-Tech 4x3500HD" || node.ProductName == "I-Tech 4x3500 HD")
                maxChannels = 4;

            _channelNumber = 0;
            while(_channelNumber <= maxChannels)
            {
                _textWriter.WriteLine(""); //blank line for readability
                _textWriter.WriteLine("<<CHANNEL " + _channelNumber + ">>");
                _textWriter.WriteLine("");

                if (ppNode != null)
                    ppNode.PMPresets_Traverse(DebugCallback);
                _channelNumber++;
            }

            _textWriter.Flush();
            _textWriter.Close();
            _textWriter = null;
        }


        private static void DebugCallback(Object obj, StateVariable sv, byte channel)
        {
            // Every pass receives state variables for all channels, so records for other channels
            // are dropped here; a record whose channel is above maxChannels is never written.
            if (channel != _channelNumber)
                return;

            _sb.Clear();
            _sb.Append(obj.Name);
            _sb.Append(" ");
            _sb.Append(sv.Name);
            // The address is loaded through _fb and printed as its b2, b1 and b0 fields joined by
            // dots.
            _fb.uval = obj.Address;
            _sb.Append(" @ [");
            _sb.Append(_fb.b2);
            _sb.Append(".");
            _sb.Append(_fb.b1);
            _sb.Append(".");
            _sb.Append(_fb.b0);
            _sb.Append("] ");
            _sb.Append(sv.ID);
            _sb.Append(" ");

            ProcessingType pt = _presetParser.PMPresets_ProcessingType(obj, sv);
            _sb.Append(pt.ToString());
            _sb.Append(" ");

            //dump data
            if (sv.Value.Equals(sv.DefaultValue))
            {
                // A value equal to its default is marked with "$", and the value itself is not
                // written.
                _sb.Append("$");
                _textWriter.WriteLine(_sb.ToString());
            }
            else
            {
                if ((sv.DataType == eSvValueTypes.Binary) || (sv.DataType == eSvValueTypes.ComplexData))
                {
                    // Binary and complex values produce a header line ending in "#" and the Base64
                    // length, followed by the Base64 text, which InsertLineBreaks splits into
                    // 76-character lines; the length counts those breaks too.
                    string b64 = Convert.ToBase64String((sv.Value as byte[]), Base64FormattingOptions.InsertLineBreaks);
                    _sb.Append("# ");
                    _sb.Append(b64.Length);
                    //write the record start
                    _textWriter.WriteLine(_sb.ToString());
                    //write the b64 string
                    _textWriter.WriteLine(b64);
                    
                }
                else
                {
                    // Any other type appends the value's ToString text to the same record line.
                    _sb.Append(sv.Value);

                    _textWriter.WriteLine(_sb.ToString());
                }
            }
        }
    }
}
