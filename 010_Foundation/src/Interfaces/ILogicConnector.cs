

/*
 * A connector that carries a read-only boolean State and can be serialised to XML.
 */
namespace Foundation.Interfaces
{
    public interface ILogicConnector : IConnector, ILinqXml
    {
        bool State { get; }

        /// <summary>
        /// UpdateState returns a bool result, while MarkNewState takes the same argument and
        /// returns nothing.
        /// </summary>
        bool UpdateState(bool newState);
        void MarkNewState(bool newState);
    }
}
