namespace Foundation.Interfaces
{
    public interface IHavePresetsXMLWriters
    {
    }
}
