using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The state variables set on one object in a multi-object set message: the object's address
    /// and, for each state variable, its id, value type and value.
    /// </summary>
    public class OBJ_SV_LIST
    {
        public OBJ_SV_LIST()
        {
            SVs = new ATTRIB_DATA[0];
        }

        public OBJ_SV_LIST(IQNetAddress objectAddress, ATTRIB_DATA[] svs)
        {
            ObjectAddress = objectAddress;
            SVs = svs;
        }

        public IQNetAddress ObjectAddress { get; set; }
        public ATTRIB_DATA[] SVs { get; set; }
    }
}
