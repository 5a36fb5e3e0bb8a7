using System.Collections.Generic;
using System.Linq;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls.APSE
{
    /// <summary>
    /// Walks the objects of a device, or the parameters of an object, of the venue and shows each
    /// to a visitor.
    /// </summary>
    public static class VALRIBEXObjectFinder
    {
        /// <summary>Every object of the device at nodeAddress, its virtual devices first.</summary>
        public static void FindNodeObjects(ushort nodeAddress, APSEObjectVisitor visitor)
        {
            Node node = NodeCollectionManager.Instance.GetNodeByAddress(nodeAddress);
            if (node == null)
                return;
            foreach (VirtualDevice vd in node.VirtualDevices)
                VisitObject(vd, visitor);
        }

        /// <summary>Every parameter of the object at objectAddress.</summary>
        public static void FindObjectStateVariables(IQNetAddress objectAddress, APSEStateVariableVisitor visitor)
        {
            Object obj = ControlLinkManager.Instance.Object(objectAddress);
            if (obj == null)
                return;
            foreach (StateVariable sv in obj.StateVariables)
                visitor.Visit(sv);
        }

        private static void VisitObject(Object obj, APSEObjectVisitor visitor)
        {
            visitor.Visit(obj);
            foreach (Object child in obj.Objects)
                VisitObject(child, visitor);
        }
    }

    /// <summary>Keeps the objects shown to it that hold parameters.</summary>
    public class APSEObjectVisitor
    {
        private readonly List<Object> _objects = new List<Object>();

        public IEnumerable<Object> InterestingObjects
        {
            get { return _objects; }
        }

        public void Visit(Object obj)
        {
            if (obj.StateVariables.Any())
                _objects.Add(obj);
        }
    }

    /// <summary>Keeps the parameters shown to it.</summary>
    public class APSEStateVariableVisitor
    {
        private readonly List<StateVariable> _svs = new List<StateVariable>();

        public IEnumerable<StateVariable> InterestingSVS
        {
            get { return _svs; }
        }

        public void Visit(StateVariable sv)
        {
            _svs.Add(sv);
        }
    }
}
