namespace Foundation.Interfaces
{
    public interface IGenerateRALRAREXDeviceXML
    {
        /// <summary>
        /// This item as an element of the device's own configuration format.
        /// </summary>
        System.Xml.Linq.XElement GenerateDeviceXML();
    }
}
