namespace Foundation.Interfaces
{
    /// <summary>
    /// One value of a device (a state variable) that the program reads, sets and watches.
    /// </summary>
    public partial interface IDeviceStateVariable : IHiQnetThing
    {
        string Name { get; }
        eSvValueTypes DataType { get; }
        SVFLAGS2 Flags2 { get; }
        object Min { get; }
        object Max { get; }
        bool IsDeveloperOnly { get; }
        ushort ID { get; }
        object Value { get; }
        void SetValue(object sender, object value);
        /// <summary>
        /// Tells the watchers of this value that it changed, in the way the change type names.
        /// </summary>
        void FireChangeNotification(object sender, eSvChangeType type);
    }
}
