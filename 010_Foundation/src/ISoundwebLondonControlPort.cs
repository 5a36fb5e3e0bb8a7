/*
 * Declares a control port that belongs to a port configuration (Parent), has a fixed
 * LondonControlPortType, an optional assignment and pending parameter assignment, and an array of
 * partner port numbers. It also serializes through ILinqXml.
 */
using Foundation.Interfaces;

namespace Foundation
{
    public interface ISoundwebLondonControlPort : IGenericControlPort, ILinqXml
    {
        PendingParameterAssignmentDataBundle PendingParameterAssignment { get; set; }
        IControlPortAssignment Assignment { get; set; }
        ISoundwebLondonControlPortConfiguration Parent { get; }
        LondonControlPortType LondonType { get; }
        void RemoveAssignment();

        void UpdatePendingParameterAssignment();
        void UpdatePossibleModes();

        int[] PartnerControlPorts { get; set; }
    }
}
