namespace Foundation.Interfaces
{
    /// <summary>
    /// One value of a device (a state variable) that the program reads, sets and watches.
    /// </summary>
    public partial interface IDeviceStateVariable : IHiQnetThing, INameable
    {
        eSvValueTypes DataType { get; }
        SVFLAGS2 Flags2 { get; }
        object Min { get; }
        object Max { get; }
        bool IsDeveloperOnly { get; }
        bool IsReadOnly { get; }
        ushort ID { get; }
        object Value { get; }
        void SetValue(object sender, object value);
        /// <summary>
        /// Tells the watchers of this value that it changed, in the way the change type names.
        /// </summary>
        void FireChangeNotification(object sender, eSvChangeType type);
        double UnitValue { get; set; }
        eSvUnits UnitsSet { get; }
        eSvUnits UnitType { get; }
        string UnitStringFormat { get; }
        /// <summary>
        /// Position 0..1 of the value between Min and Max.
        /// </summary>
        double UnitPosition { get; set; }
        double UnitValToPos(double unitValue);
        double UnitPosToUnitVal(double position);
        object UnitPosToVal(double position);
        string UnitPosToString(double position, eSvUnits units, string format, bool displayUnits);
        double UnitStringToPosition(string text, eSvUnits units);
        double UnitBumpToUnitValue(double amount);
        double DeprecatedUnitStringToValue(string text);
        string GetUnitString(eSvUnits units, string format, bool displayUnits);
        StringData[] GetList();
    }
}
