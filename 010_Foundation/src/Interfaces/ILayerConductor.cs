namespace Foundation.Interfaces
{
    public interface ILayerConductor
    {
    }
}
