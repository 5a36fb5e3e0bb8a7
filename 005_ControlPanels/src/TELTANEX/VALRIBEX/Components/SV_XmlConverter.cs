namespace TELTANEX.VALRIBEX.Components
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// Parameters on the clipboard: each is written as its address, and read back as the state
    /// variable that stands at that address now (addresses of no known state variable are left out).
    /// </summary>
    public static class SV_XmlConverter
    {
        private const string ROOT = "Parameters";

        public static string ConvertToXml(List<StateVariable> svs)
        {
            return new XElement(ROOT, svs.Where(sv => sv.Address != null).Select(sv => sv.Address.ToXml())).ToString();
        }

        public static List<StateVariable> DecodeXml(string xml)
        {
            var svs = new List<StateVariable>();
            if (string.IsNullOrWhiteSpace(xml))
                return svs;

            foreach (XElement element in XElement.Parse(xml).Elements())
            {
                var sv = HiQnetStateVariableCollectionManager.Instance.FindStateVariableByAddress(new StateVariableAddress(element)) as StateVariable;
                if (sv != null)
                    svs.Add(sv);
            }
            return svs;
        }

        /// <summary>
        /// The text of a clipboard stream, written either as UTF-16 (as the clipboard keeps text)
        /// or as UTF-8; a byte order mark names the encoding where there is one.
        /// </summary>
        public static string GetStringFromStream(MemoryStream stream)
        {
            byte[] bytes = stream.ToArray();
            Encoding encoding = bytes.Length > 1 && bytes[1] == 0 ? Encoding.Unicode : Encoding.UTF8;
            using (var reader = new StreamReader(new MemoryStream(bytes), encoding, true))
                return reader.ReadToEnd();
        }
    }
}
