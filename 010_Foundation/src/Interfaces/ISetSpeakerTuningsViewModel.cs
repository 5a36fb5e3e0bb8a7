namespace Foundation.Interfaces
{
    public interface ISetSpeakerTuningsViewModel
    {
    }
}
