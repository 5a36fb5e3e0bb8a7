namespace TELTANEX.VALRIBEX.Controls
{
    using System.Xml;

    /// <summary>
    /// A control that writes itself into the open Control element of a panel file and reads
    /// itself back from it (CopyFromXml for a paste, which keeps the designer's new name).
    /// </summary>
    public interface IXMLSerializableControl
    {
        void ToXml(XmlTextWriter w);

        void FromXml(XmlTextReader r);

        void CopyFromXml(XmlTextReader r);
    }
}
