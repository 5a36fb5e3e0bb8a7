namespace Foundation.Interfaces
{
    /// <summary>
    /// One attribute of a device as sent and received in attribute messages: its id, value type and value.
    /// </summary>
    public class ATTRIB_DATA
    {
        public ATTRIB_DATA()
        {
        }

        public ATTRIB_DATA(eNmAttributes id, eSvValueTypes type, object val)
        {
            ID = (ushort)id;
            Type = type;
            Val = val;
        }

        public ushort ID { get; set; }
        public eSvValueTypes Type { get; set; }
        public object Val { get; set; }
    }
}
