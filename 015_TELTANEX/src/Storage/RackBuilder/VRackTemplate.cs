using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;

namespace Storage.RackBuilder
{
    /// <summary>
    /// A virtual rack template: its output wiring mode names the bandpasses.
    /// </summary>
    public interface IVRackTemplate
    {
        VRackOutputWiringModes OutputWiringMode { get; }
    }

    /// <summary>
    /// A virtual rack of three amplifiers whose channel bandpasses follow from the output wiring
    /// mode: two-channel amplifiers give six channels, four-channel ones twelve. The labels are
    /// the bandpass type names, in channel order.
    /// </summary>
    public abstract class VRackTemplate : RackTemplate, IVRackTemplate, INotifyPropertyChanged
    {
        public const int AMPLIFIER_COUNT = 3;

        private VRackOutputWiringModes _outputWiringMode;

        protected VRackTemplate(string name, string productName, string amplifierModel, VRackOutputWiringModes mode)
        {
            Name = name;
            ProductName = productName;
            NumberOfDevices = AMPLIFIER_COUNT;
            ProductNames = Enumerable.Repeat(productName, AMPLIFIER_COUNT).ToList();
            AmplifierModels = Enumerable.Repeat(amplifierModel, AMPLIFIER_COUNT).ToList();
            RackImage = BlankRackImage();
            OutputWiringMode = mode;
        }

        /// <summary>
        /// A virtual rack has no picture of its own: a blank placeholder stands for it, so that
        /// the template saves as a drawn rack does.
        /// </summary>
        private static System.Windows.Media.ImageSource BlankRackImage()
        {
            var image = System.Windows.Media.Imaging.BitmapSource.Create(1, 1, 96, 96,
                System.Windows.Media.PixelFormats.Bgra32, null, new byte[4], 4);
            image.Freeze();
            return image;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public VRackOutputWiringModes OutputWiringMode
        {
            get { return _outputWiringMode; }
            set
            {
                _outputWiringMode = value;
                BandpassLabels = GetBandpasses(value, IsVRack4OutputWiringMode(value));
                var changed = PropertyChanged;
                if (changed != null) changed(this, new PropertyChangedEventArgs("OutputWiringMode"));
            }
        }

        public static bool IsVRack2OutputWiringMode(VRackOutputWiringModes mode)
        {
            return VRack2ChannelTemplate.WiringModes.Contains(mode);
        }

        public static bool IsVRack4OutputWiringMode(VRackOutputWiringModes mode)
        {
            return VRack4ChannelTemplate.WiringModes.Contains(mode);
        }

        /// <summary>
        /// The channel bandpasses of a virtual rack in the given mode: six for a two-channel
        /// mode, twelve for a four-channel one, or for any mode when fourChannel is set. The
        /// mode's bands repeat across the channels; auto-match and custom modes leave every
        /// channel unspecified, to be set from the speakers.
        /// </summary>
        public static List<string> GetBandpasses(VRackOutputWiringModes mode, bool fourChannel)
        {
            int channels = (fourChannel || IsVRack4OutputWiringMode(mode) ? 4 : 2) * AMPLIFIER_COUNT;
            string[] pattern = BandsOf(mode);
            var labels = new List<string>(channels);
            for (int i = 0; i < channels; ++i)
            {
                labels.Add(pattern[i % pattern.Length]);
            }
            return labels;
        }

        /// <summary>
        /// The mode whose bandpasses are the given labels; a two-channel mode for six labels, a
        /// four-channel one for twelve, Unknown for any other count.
        /// </summary>
        public static VRackOutputWiringModes GetVRackOutputWiringMode(string[] bandpasses)
        {
            if (bandpasses.Length == 4 * AMPLIFIER_COUNT) return VRack4ChannelTemplate.GetOutputWiringMode(bandpasses);
            if (bandpasses.Length == 2 * AMPLIFIER_COUNT) return VRack2ChannelTemplate.GetOutputWiringMode(bandpasses);
            return VRackOutputWiringModes.Unknown;
        }

        protected static VRackOutputWiringModes FindMode(IEnumerable<VRackOutputWiringModes> modes, string[] bandpasses, VRackOutputWiringModes custom)
        {
            foreach (var mode in modes)
            {
                if (BandsOf(mode)[0] != Unassigned && GetBandpasses(mode, false).SequenceEqual(bandpasses))
                {
                    return mode;
                }
            }
            return custom;
        }

        private static readonly string Unassigned = BandpassChannelTypes.Unspecified.ToString();
        private static readonly string[] Sub = { BandpassChannelTypes.S1S2.ToString() };
        private static readonly string[] OneWay = { BandpassChannelTypes.LMH.ToString() };
        private static readonly string[] TwoWay = { BandpassChannelTypes.TwoWayL.ToString(), BandpassChannelTypes.TwoWayMH.ToString() };
        private static readonly string[] ThreeWay = { BandpassChannelTypes.L1L2.ToString(), BandpassChannelTypes.M.ToString(), BandpassChannelTypes.H.ToString() };

        /// <summary>
        /// The bands of one set of the mode's speakers, by the names of the bandpass types the
        /// speakers' bands are (BandpassFactory), read from the mode's name: one-way passive, two-way, three-way
        /// and subwoofers, joined for the "plus" modes; the power-amplifier modes drive high (HF),
        /// low (LF), full range (F) or bi-amped (B) ways. Auto-match and custom modes leave the
        /// channels unassigned.
        /// </summary>
        private static string[] BandsOf(VRackOutputWiringModes mode)
        {
            string name = mode.ToString().Replace("_4CH", string.Empty);
            if (name.StartsWith("PowerAmp_") || name.StartsWith("PreAmp_"))
            {
                string way = name.Substring(name.IndexOf('_') + 1).TrimStart('Q', 'u', 'a', 'd').TrimStart('1', '2', '4').Replace("All", string.Empty);
                if (way.StartsWith("HF")) return new[] { ThreeWay[2] };
                if (way.StartsWith("LF")) return new[] { ThreeWay[0] };
                if (way.StartsWith("F")) return OneWay;
                return TwoWay;
            }
            if (name.StartsWith("VBandBySq")) return OneWay;
            var bands = new List<string>();
            foreach (string part in name.Replace("Plus", "|").Split('|'))
            {
                if (part.StartsWith("ThreeWay")) bands.AddRange(ThreeWay);
                else if (part.StartsWith("TwoWay")) bands.AddRange(TwoWay);
                else if (part.StartsWith("OneWay")) bands.AddRange(OneWay);
                else if (part.StartsWith("Subs")) bands.AddRange(Sub);
            }
            return bands.Count > 0 ? bands.ToArray() : new[] { Unassigned };
        }
    }

    /// <summary>
    /// A virtual rack of three two-channel amplifiers.
    /// </summary>
    public class VRack2ChannelTemplate : VRackTemplate
    {
        public static readonly VRackOutputWiringModes[] WiringModes = Enum.GetValues(typeof(VRackOutputWiringModes))
            .Cast<VRackOutputWiringModes>()
            .Where(m => m != VRackOutputWiringModes.Unknown && !IsFourChannelName(m.ToString()))
            .ToArray();

        public VRack2ChannelTemplate()
            : this(VRackOutputWiringModes.AutoMatch12000)
        {
        }

        public VRack2ChannelTemplate(VRackOutputWiringModes mode)
            : base("VRack 2 Channel", "I-Tech HD Series", DefaultAmplifierModel.Find("I-Tech HD Series"), mode)
        {
        }

        public static VRackOutputWiringModes GetOutputWiringMode(string[] bandpasses)
        {
            return FindMode(WiringModes, bandpasses, VRackOutputWiringModes.Custom12000);
        }

        internal static bool IsFourChannelName(string mode)
        {
            return mode.EndsWith("_4CH") || mode.EndsWith("4x3500") || mode.StartsWith("PowerAmp_4")
                || mode.StartsWith("PowerAmp_Quad") || mode.StartsWith("PreAmp_4") || mode.EndsWith("4Ch");
        }
    }

    /// <summary>
    /// A virtual rack of three four-channel amplifiers.
    /// </summary>
    public class VRack4ChannelTemplate : VRackTemplate
    {
        public static readonly VRackOutputWiringModes[] WiringModes = Enum.GetValues(typeof(VRackOutputWiringModes))
            .Cast<VRackOutputWiringModes>()
            .Where(m => VRack2ChannelTemplate.IsFourChannelName(m.ToString()))
            .ToArray();

        public VRack4ChannelTemplate()
            : this(VRackOutputWiringModes.AutoMatch4x3500)
        {
        }

        public VRack4ChannelTemplate(VRackOutputWiringModes mode)
            : base("VRack 4 Channel", "I-Tech 4x3500HD", DefaultAmplifierModel.Find("I-Tech 4x3500HD"), mode)
        {
        }

        public static VRackOutputWiringModes GetOutputWiringMode(string[] bandpasses)
        {
            return FindMode(WiringModes, bandpasses, VRackOutputWiringModes.Custom4x3500);
        }
    }
}
