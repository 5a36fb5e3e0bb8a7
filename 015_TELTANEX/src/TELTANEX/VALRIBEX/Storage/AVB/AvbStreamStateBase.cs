using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.AVB
{
    /// <summary>
    /// The state of a talker stream, held in the stream's state variable.
    /// </summary>
    internal class AvbStreamStateBase : IAvbStreamState
    {
        private StateVariable _stateSV;

        public AvbStreamStateBase(StateVariable stateSV)
        {
            _stateSV = stateSV;
        }

        public void Dispose()
        {
            _stateSV = null;
        }
    }
}
