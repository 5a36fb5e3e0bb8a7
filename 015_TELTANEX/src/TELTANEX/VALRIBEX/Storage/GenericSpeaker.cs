/*
 * Holds one user-defined speaker model (its name, list of bands, image location and a quantity the
 * UI can bind to) and converts it to and from a genericSpeaker XML element. The builder
 * constructor fills every field from an ISpeakerBuilder. The internal constructor sets only the
 * quantity, leaving name, bands and image unset until FromXml fills them. ToXml and FromXml mirror
 * each other: name and imagePath attributes, plus one genericSpeakerBand child per band in list
 * order.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using EventLog;
using Caliburn.Micro;
using TELTANEX.VALRIBEX.Storage;


namespace TELTANEX.VALRIBEX.Storage
{
    public class GenericSpeaker : Caliburn.Micro.PropertyChangedBase, IGenericSpeaker, ILinqXml
    {
        private const int MaxNonspeakerQuantity = 24;
        public string Name { get; private set; }
        public List<IGenericSpeakerBand> Bands { get; private set; }
        public Uri ImagePath { get; private set; }

        private int _productQuantity;
        public int ProductQuantity
        {
            get
            {
                return _productQuantity;
            }
            set
            {
                // Raises the change notification only when the value really changes, so assigning
                // the same number again stays silent.
                if (_productQuantity != value)
                {
                    _productQuantity = value;
                    NotifyOfPropertyChange(() => ProductQuantity);
                }
            }
        }

        public ImageSource ImageSource
        {
            get;
            set;
        }

        public int MaxQuantity
        {
            get
            {
                return MaxNonspeakerQuantity;
            }
        }

        internal GenericSpeaker()
        {
            ProductQuantity = 1;
        }

        public GenericSpeaker(ISpeakerBuilder builder)
        {
            Name = builder.SpeakerName;
            // Copies the builder's bands into a new list, so later changes to this list leave the
            // builder's collection alone.
            Bands = new List<IGenericSpeakerBand>(builder.SpeakerBands);
            ImagePath = new Uri(builder.ImagePath);
            ProductQuantity = 1;
            ImageSource = new BitmapImage(ImagePath);
        }

        #region Serialization

        public void ToXml(XmlTextWriter w)
        {
            XElement root = ToXml();
            root.WriteTo(w);
        }

        public XElement ToXml()
        {
            XElement root = new XElement("genericSpeaker");
            root.Add(new XAttribute("name", Name));
            root.Add(new XAttribute("imagePath", ImagePath.AbsoluteUri));

            // Each entry is cast to GenericSpeakerBand, so Bands may hold only that type here; any
            // other IGenericSpeakerBand throws InvalidCastException.
            foreach (GenericSpeakerBand band in Bands)
            {
                root.Add(band.ToXml());
            }

            return root;
        }

        public void FromXml(XElement r)
        {
            Name = r.Attribute("name").Value;

            String aString = r.Attribute("imagePath").Value;
            // When "WPFComponents" starts at character index 23, only the text after the last '/'
            // is kept and put under the pack resource folder; any other path is used as written.
            if (aString.IndexOf("WPFComponents") == 23) //this happens when the application updates to v2.0
            {
                int index = aString.LastIndexOf('/') + 1;
                aString = "pack://application:,,,/PMShell;component/Resources/Generic Speakers/" + aString.Substring(index);
            }
            ImagePath = new Uri(aString);
            ImageSource = new BitmapImage(ImagePath);

            // Bands is replaced rather than appended to, so a second FromXml call does not
            // duplicate bands; each band starts with an empty name and takes its values from its
            // element.
            Bands = new List<IGenericSpeakerBand>();

            foreach (XElement e in r.Elements("genericSpeakerBand"))
            {
                IGenericSpeakerBand band = new GenericSpeakerBand(string.Empty);
                ((ILinqXml)band).FromXml(e);
                Bands.Add(band);
            }
        }

        #endregion

    }
}
