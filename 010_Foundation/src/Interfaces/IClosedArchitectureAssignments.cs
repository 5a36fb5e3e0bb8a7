/*
 * Disposable; SetParameters takes a node and a ChannelType, and RoutingType reports one.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IClosedArchitectureAssignments : IDisposable
    {
        ChannelType RoutingType { get; }
        void SetParameters(INode node, ChannelType ctype);
    }
}
