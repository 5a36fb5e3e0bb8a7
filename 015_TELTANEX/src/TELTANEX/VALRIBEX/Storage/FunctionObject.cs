using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The object of a function node that holds the function state variables of one class ID.
    /// </summary>
    public class FunctionObject : Object
    {
        public FunctionObject(ushort classID, uint address, VirtualDevice parent, IVenueElementKey key = null)
            : base(classID, address, parent, key ?? VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.ObjectKey))
        {
        }

        public void AddFSV(FunctionStateVariable fsv)
        {
            StateVariables.Add(fsv);
        }

        public void RemoveFSV(FunctionStateVariable fsv)
        {
            StateVariables.Remove(fsv);
        }

        /// <summary>
        /// The lowest state variable ID not in use.
        /// </summary>
        public ushort GetFirstAvailableIndex()
        {
            var used = StateVariables.Collection.Select(sv => sv.ID).ToList();
            return CollectionHelper.GetFirstAvailableIndex(used, (ushort)(used.Count + 1));
        }

        public XElement ToXml()
        {
            var svs = new XElement("FunctionStateVariables");
            foreach (FunctionStateVariable fsv in StateVariables.IDOrderedCollection)
            {
                svs.Add(fsv.ToXml());
            }

            return new XElement("FunctionObject",
                                new XAttribute("FunctionObjectClassID", ClassID),
                                new XAttribute("FunctionObjectAddress", Address),
                                new XElement("FunctionObjectKey", Key.ToXml()),
                                svs);
        }

        /// <summary>
        /// Makes the object's state variables from the block ToXml wrote; this object must already
        /// be in its virtual device, where the factory looks for it.
        /// </summary>
        public void ResetFromXElement(XElement xmlBlock, IFunctionStateVariableFactory fsvFactory, ISVFunctionFactory functionFactory, IControlLinkManager clm)
        {
            var svs = xmlBlock.Element("FunctionStateVariables");
            if (svs == null)
            {
                return;
            }

            foreach (XElement el in svs.Elements())
            {
                IFunctionStateVariable fsv = fsvFactory.MakeFunctionSV(el);
                fsv.ResetFromXml(el, functionFactory);
                clm.AttachStateVariableToYearningControls(fsv);
            }
        }
    }
}
