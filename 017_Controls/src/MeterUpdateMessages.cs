namespace Controls
{
    /// <summary>
    /// Tells the AVB meter whether the active design is being compiled.
    /// </summary>
    public class AVBMeterUpdateMessage
    {
        public AVBMeterUpdateMessage(bool isCompiling)
        {
            IsCompiling = isCompiling;
        }

        public bool IsCompiling { get; private set; }
    }

    /// <summary>
    /// Tells the Dante meter whether the sending surface is being compiled.
    /// </summary>
    public class DanteMeterUpdateMessage
    {
        public DanteMeterUpdateMessage(object sender, bool isCompiling)
        {
            Sender = sender;
            IsCompiling = isCompiling;
        }

        public object Sender { get; private set; }
        public bool IsCompiling { get; private set; }
    }

    /// <summary>
    /// Names the resource meter property of the active surface that has changed.
    /// </summary>
    public class ResourceMeterUpdateMessage
    {
        public ResourceMeterUpdateMessage(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }
}
