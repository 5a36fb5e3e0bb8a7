namespace Foundation.Interfaces
{
    public interface IRalrarexPresetKey
    {
    }
}
