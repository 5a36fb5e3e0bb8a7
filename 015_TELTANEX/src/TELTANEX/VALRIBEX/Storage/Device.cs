/*
 * Models a rack being built and the saved template made from it. DeviceSlot holds one device's
 * product name, amplifier model, image and one BandpassSelector per channel. The channel count
 * comes from the product catalog of NodeCollectionManager. RackTemplate flattens a builder's slots
 * into parallel lists of product names, amplifier models and bandpass type names. It also turns
 * those lists to and from an XML element with comma-joined attributes and a Base64 image.
 * DefaultAmplifierModel supplies the model used when a slot has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class DeviceSlot : IRackBuilderSlot
    {
        /// <summary>
        /// Total width in the device image shared by all channel labels; BandpassLabelWidth divides
        /// it evenly by the channel count.
        /// </summary>
        private const double DEVICE_IMAGE_SLOT_WIDTH = 626;
        private int _numberOfChannels = 0;
        private string _amplifierModel = string.Empty;

        public DeviceSlot(string productName, string amplifierModel, ImageSource image)
        {
            ProductName = productName;
            AmplifierModel = amplifierModel;
            DeviceImage = image;
            // ProductName must already be set here, because ResetBandpasses finds the channel
            // count by matching that name in the catalog.
            ResetBandpasses();
        }

        /// <summary>
        /// Copies only the name, model and image. Bandpasses are rebuilt from the catalog, so every
        /// channel of the copy starts as Full whatever types rhs had chosen.
        /// </summary>
        public DeviceSlot(IRackBuilderSlot rhs)
        {
            ProductName = rhs.ProductName;
            AmplifierModel = rhs.AmplifierModel;
            DeviceImage = rhs.DeviceImage;
            ResetBandpasses();
        }

        public string ProductName { get; set; }
        
        public string AmplifierModel 
        {
            get
            {
                // A null or empty stored model is replaced by the product's default on read. For
                // products DefaultAmplifierModel.Find does not know, it stays empty and the lookup
                // repeats on every read.
                if (string.IsNullOrEmpty(_amplifierModel))
                {
                    _amplifierModel = DefaultAmplifierModel.Find(ProductName);
                }
                return _amplifierModel;
            }
            set
            {
                _amplifierModel = value;
            }
        }

        public ImageSource DeviceImage { get; private set; }

        public IList<BandpassSelector> Bandpasses { get; private set; }

        /// <summary>
        /// A new array is built on every read. Any product other than the two named gets the same
        /// three models as the HD series.
        /// </summary>
        public IList<string> AmplifierModels
        {
            get
            {
                switch (ProductName)
                {
                    case "I-Tech HD Series":
                        return new string[]
                        {
                            "I-T5000",
                            "I-T9000",
                            "I-T12000",
                        };

                    case "I-Tech 4x3500HD":
                        return new string[]
                        {
                            "3500HD",
                        };

                    default:
                        return new string[]
                        {
                            "I-T5000",
                            "I-T9000",
                            "I-T12000",
                        };
                }
            }
        }

        public double BandpassLabelWidth
        {
            get
            {
                // Example: 4 channels give 626 / 4 = 156.5. With 0 channels the division is done
                // in double, so it yields positive infinity rather than throwing.
                return DEVICE_IMAGE_SLOT_WIDTH / _numberOfChannels;
            }
        }

        public int BandpassLabelFontSize
        {
            get
            {
                // Throws NullReferenceException when ProductName is null.
                if (ProductName.Equals("I-Tech 4x3500HD"))
                {
                    return 33;
                }
                else
                {
                    return 60;
                }
            }
        }

        /// <summary>
        /// Takes the channel count from the first catalog entry matching ProductName exactly, then
        /// builds that many selectors indexed from 0. If no entry matches, the count keeps its
        /// previous value, which is 0 for a new slot, and Bandpasses is empty.
        /// </summary>
        private void ResetBandpasses()
        {
            foreach (ProductInfo productInfo in NodeCollectionManager.Instance.Products.Collection)
            {
                if (productInfo.ProductName.Equals(ProductName))
                {
                    _numberOfChannels = productInfo.DeviceInfo.NumberOfChannels;
                    break;
                }
                else if (ApplicationState.IsPerformanceManager && productInfo.ProductName.Equals("I-Tech 4x3500 HD") && ProductName.Equals("I-Tech 4x3500HD"))
                {
                    // When ApplicationState.IsPerformanceManager is set, the catalog entry spelled
                    // with a space before HD also counts as a match for the unspaced slot name.
                    _numberOfChannels = productInfo.DeviceInfo.NumberOfChannels;
                    break;
                }
            }

            // A fresh list replaces any previous one, so earlier channel types are discarded.
            Bandpasses = new List<BandpassSelector>(_numberOfChannels);
            for (int i = 0; i < _numberOfChannels; ++i)
            {
                Bandpasses.Add(new BandpassSelector(i));
            }
        }
    }

    public class DefaultAmplifierModel
    {
        /// <summary>
        /// Returns an empty string for every product other than the two listed, which
        /// AmplifierModel treats as having no default.
        /// </summary>
        public static string Find(string productName)
        {
            string amplifierModel = string.Empty;
            switch (productName)
            {
                case "I-Tech HD Series":
                    amplifierModel = "I-T12000";
                    break;

                case "I-Tech 4x3500HD":
                    amplifierModel = "3500HD";
                    break;
            }

            return amplifierModel;
        }
    }

    /// <summary>
    /// One channel's bandpass choice: Index is the channel's position within its slot and never
    /// changes, and Type starts as Full.
    /// </summary>
    public class BandpassSelector
    {
        public int Index { get; private set; }
        public BandpassChannelTypes Type { get; set; }
        public BandpassSelector(int index)
        {
            Index = index;
            Type = BandpassChannelTypes.Full;
        }
    }

    public class RackTemplate : TELTANEX.VALRIBEX.Storage.Interfaces.IRackTemplate, ILinqXml
    {
        /// <summary>
        /// Name stays null and NumberOfDevices stays 0 until FromXml fills them; the three lists
        /// start empty.
        /// </summary>
        public RackTemplate()
        {
            ProductName = "DEADBEEF";
            ProductNames = new List<string>();
            BandpassLabels = new List<string>();
            AmplifierModels = new List<string>();
        }

        /// <summary>
        /// Flattens the builder's slots in order. ProductNames and AmplifierModels get one entry
        /// per slot, while BandpassLabels gets one enum name per channel across all slots. For
        /// example, two 4-channel slots yield 8 labels, with the second slot's channels at
        /// positions 4 to 7. ProductName is not set here.
        /// </summary>
        public RackTemplate(TELTANEX.VALRIBEX.Storage.Interfaces.IRackBuilder builder)
        {

            Name = builder.TemplateName;
            NumberOfDevices = builder.RackSlots.Count;
            ProductNames = builder.RackSlots.Select(slot => slot.ProductName).ToList();
            AmplifierModels = builder.RackSlots.Select(slot => slot.AmplifierModel).ToList();
            BandpassLabels = new List<string>();
            foreach (IRackBuilderSlot slot in builder.RackSlots)
            {
                foreach (BandpassSelector channel in slot.Bandpasses)
                {
                    BandpassLabels.Add(channel.Type.ToString());
                }
            }

            RackImage = builder.RackImage;
        }

        public string Name { get; protected set; }
        public int NumberOfDevices { get; protected set; }

        public string ProductName { get; protected set; }
        
        public List<string> ProductNames { get; protected set; }
        public List<string> AmplifierModels { get; protected set; }
        public List<string> BandpassLabels { get; protected set; }
        public ImageSource RackImage { get; protected set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Value equality on Name, NumberOfDevices and the three lists, compared element by element
        /// in order. ProductName and RackImage are not compared. Throws NullReferenceException when
        /// this template's Name is null.
        /// </summary>
        public override bool Equals(object obj)
        {
            RackTemplate rhs = obj as RackTemplate;
            if (rhs == null)
            {
                return false;
            }

            if (!Name.Equals(rhs.Name) || !NumberOfDevices.Equals(rhs.NumberOfDevices))
            {
                return false;
            }

            if (ProductNames.Count != rhs.ProductNames.Count || AmplifierModels.Count != rhs.AmplifierModels.Count || BandpassLabels.Count != rhs.BandpassLabels.Count)
            {
                return false;
            }

            for (int i = 0; i < ProductNames.Count; ++i)
            {
                if (!ProductNames[i].Equals(rhs.ProductNames[i]))
                {
                    return false;
                }
            }

            for (int i = 0; i < AmplifierModels.Count; ++i)
            {
                if (!AmplifierModels[i].Equals(rhs.AmplifierModels[i]))
                {
                    return false;
                }
            }

            for (int i = 0; i < BandpassLabels.Count; ++i)
            {
                if (!BandpassLabels[i].Equals(rhs.BandpassLabels[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
                        
        /// <summary>
        /// List attributes are joined with commas and FromXml splits them on commas. A list element
        /// containing a comma therefore reads back as two entries, and an empty list reads back as
        /// one empty string.
        /// </summary>
        public System.Xml.Linq.XElement ToXml()
        {
            System.Xml.Linq.XElement template = new System.Xml.Linq.XElement("RackTemplate");
            template.Add(new System.Xml.Linq.XAttribute("Name", Name));
            template.Add(new System.Xml.Linq.XAttribute("NumberOfDevices", NumberOfDevices.ToString()));
            template.Add(new System.Xml.Linq.XAttribute("ProductNames", string.Join(",", ProductNames.ToArray())));
            template.Add(new System.Xml.Linq.XAttribute("BandpassLabels", string.Join(",", BandpassLabels.ToArray())));
            template.Add(new System.Xml.Linq.XAttribute("AmplifierModels", string.Join(",", AmplifierModels.ToArray())));
            WriteRackImage(template);
            return template;
        }

        /// <summary>
        /// Throws NullReferenceException when Name, NumberOfDevices, AmplifierModels,
        /// BandpassLabels or RackImage is missing, or when neither ProductName nor ProductNames is
        /// present. NumberOfDevices is parsed with the current culture.
        /// </summary>
        public void FromXml(System.Xml.Linq.XElement r)
        {
            Name = r.Attribute("Name").Value;
            NumberOfDevices = Convert.ToInt32(r.Attribute("NumberOfDevices").Value);

            System.Xml.Linq.XAttribute productName = r.Attribute("ProductName");
            // A single ProductName attribute is expanded to one entry per device; for example
            // ProductName=X with NumberOfDevices=3 gives X, X, X.
            if (productName != null)
            {
                string name = productName.Value;
                ProductNames = new List<string>();
                for (int i = 0; i < NumberOfDevices; ++i)
                {
                    ProductNames.Add(name);
                }
            }
            else
            {
                ProductNames = r.Attribute("ProductNames").Value.Split(new char[] { ',' }).ToList();
            }

            for (int i = 0; i < ProductNames.Count; ++i)
            {
                ProductNames[i] = ProductNames[i];
            }

            AmplifierModels = r.Attribute("AmplifierModels").Value.Split(new char[] { ',' }).ToList();
            BandpassLabels = r.Attribute("BandpassLabels").Value.Split(new char[] { ',' }).ToList();
            ReadRackImage(r.Attribute("RackImage").Value);
        }
        
        private void WriteRackImage(System.Xml.Linq.XElement template)
        {
            // The image bytes are stored inline as an attribute, so the template carries its own
            // picture.
            byte[] buffer = global::Utilities.ImageHelpers.BufferFromImage(RackImage as System.Windows.Media.Imaging.BitmapSource);
            string serialized = Convert.ToBase64String(buffer);
            template.Add(new System.Xml.Linq.XAttribute("RackImage", serialized));
        }

        private void ReadRackImage(string imageString)
        {
            // Throws FormatException if the attribute text is not valid Base64.
            byte[] buffer = Convert.FromBase64String(imageString);
            RackImage = global::Utilities.ImageHelpers.ImageFromBuffer(buffer, true);
        }
    }
}
