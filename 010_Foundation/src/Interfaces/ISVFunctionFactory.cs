namespace Foundation.Interfaces
{
    public interface ISVFunctionFactory
    {
    }
}
