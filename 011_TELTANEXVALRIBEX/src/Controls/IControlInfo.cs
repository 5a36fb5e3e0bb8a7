namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>A panel control whose designer name can be set by the panel that loads it.</summary>
    public interface IControlInfo
    {
        string CtrlName { get; set; }
    }

    /// <summary>A control that marks the library images it uses before a venue file is written.</summary>
    public interface IImageInfoItem
    {
        void MarkImages();
    }
}
