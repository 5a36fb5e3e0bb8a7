namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// One property of a visual copy between widgets: its name and whether it is pasted.
    /// </summary>
    public class CopyPropertiesInfo
    {
        public CopyPropertiesInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsSelected { get; set; }
    }
}
