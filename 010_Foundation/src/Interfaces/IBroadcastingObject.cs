/*
 * An object that broadcasts when given an input index.
 */
namespace Foundation.Interfaces
{
    public interface IBroadcastingObject : ISoundwebLondonObject
    {
        void Broadcast(int inputIndex);
    }
}
