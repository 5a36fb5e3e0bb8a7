namespace Foundation.Interfaces
{
    public interface IGenerateRALRAREXDeviceXML
    {
    }
}
