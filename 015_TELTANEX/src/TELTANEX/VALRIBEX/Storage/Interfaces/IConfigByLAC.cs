using System;
using System.Collections.Generic;
using Foundation.Interfaces;
using Point = System.Drawing.Point;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// One column of a speaker array as the array calculation sees it: its boxes, their circuits
    /// and the calculation data kept for the column.
    /// </summary>
    public interface IConfigByLAC : IHaveICircuits
    {
        LACDataHelper LACHelper { get; }
        List<byte> LACData { get; set; }
        int Count { get; }
        List<IVenueDevice> AllVenueDevices { get; }
        string DisplayName { get; }
        IVenueElementKey Path { get; }
        int ColumnNumber { get; set; }
        bool IsStackedOnEnd { get; }
        bool InvertYAxis { get; }
        bool IsMirrored { get; }
        bool HasPoweredSpeakers { get; }

        IVenueDevice GetDeviceAtPosition(Point pt);
        List<SpeakerModel> DevicesInOtherColumns(int thisCol);
        List<Point> GetPositionsInCircuit(int circuitId);
        void SetupCircuits();
        void SetupAllCircuits();
        void SetupAllCircuits(List<Tuple<SpeakerModel, List<int>>> lacGroups);
        int GetIndexOf(IVenueItem item);
        List<IConfigByLAC> GetAliasedItemsAndSelf();
        bool CanPositionSpeakers(string boxAbove, string boxBelow);
        bool DeviceIsRearFiring(int deviceIndex);
    }
}
