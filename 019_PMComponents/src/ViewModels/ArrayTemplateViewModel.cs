/*
 * Describes line array templates read from XML for the toolbox. LineArrayItem takes its display
 * fields from an element in ParseXml and keeps that element. It raises change notification for
 * StackCount and acts as a drag source whose data object is a LineArrayBuilder built around the
 * item. ArrayTemplateViewModel is a plain holder of a header, key, image and item list, with no
 * notification.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using Foundation.Events;
using System.Windows.Input;

namespace PMComponents.ViewModels
{
    public class LineArrayItem : PropertyChangedBase, IDragSource, IPMLineArrayTemplateInfo
    {
        public String ToolboxName { get; set; }
        public string Detail { get; set; }
        public String ImagePath { get; set; }
        public Boolean IsVariableCount { get; set; }
        public BitmapImage Image { get; set; }
        
        private Int32 _stackCount;

        public Int32 StackCount
        {
            get { return _stackCount; }
            set
            {
                if (_stackCount != value)
                {
                    _stackCount = value;
                    NotifyOfPropertyChange(() => StackCount);
                }
            }
        }


        public LineArrayItem()
        {
            // The backing field starts at zero, so this assignment goes through the setter and
            // raises a StackCount change notification.
            StackCount = 2; //default N &M stack default value
        }

        public Boolean IsDragSource
        {
            get { return true; }
        }

        public object ProvideDataObject()
        {
            return new LineArrayBuilder(this);
        }


        readonly Dictionary<String, XElement> _venuePositionDictionary = new Dictionary<String, XElement>();
        public IEnumerable<KeyValuePair<String, XElement>> GetTemplates()
        {
            // The dictionary is returned as its pairs without copying, so callers see later
            // changes to it.
            return _venuePositionDictionary;
        }

        public XElement TheTemplate;

        public void ParseXml(XElement myElement)
        {
            // ToolboxName and ImagePath are required, and a missing one throws a
            // NullReferenceException. Detail is optional and gets a " - " prefix so it can follow
            // the name; for example, Detail="Wide" becomes " - Wide".
            ToolboxName = myElement.Attribute("ToolboxName").Value;
            if (myElement.Attribute("Detail") != null)
            {
                Detail = " - " + myElement.Attribute("Detail").Value;
            }
            // A path such as Images/a.png becomes "..//Images/a.png", which is resolved as a
            // relative URI.
            ImagePath = "..//" + myElement.Attribute("ImagePath").Value;
            Image = new BitmapImage(new Uri(ImagePath, UriKind.RelativeOrAbsolute));
            // Only the presence of VariableCount matters; its value is ignored, so
            // VariableCount="false" still sets the flag.
            if (myElement.Attribute("VariableCount") != null)
            {
                IsVariableCount = true;
            }
            TheTemplate = myElement;
        }
    }

    public class ArrayTemplateViewModel
    {
        public String Header { get; set; }
        public String Key { get; set; }
        public Uri ImageUri { get; set; }
        public String SubElementName { get; set; }
        public List<LineArrayItem> Categories { get; set; }
    }
}
