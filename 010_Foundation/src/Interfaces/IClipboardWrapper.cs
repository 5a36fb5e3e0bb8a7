/*
 * Windows Forms clipboard access: cut, copy and paste through a clipboard-ready handler, each
 * returning bool, plus a type peek, a format check, extra XML data and raw IDataObject get and
 * set.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface IClipboardWrapper
    {
        bool Cut(IHaveClipboardReadyItems handler);
        bool Paste(IHaveClipboardReadyItems handler);
        bool Copy(IHaveClipboardReadyItems handler);
        ICollection<Type> Peek();
        
        // The following are a necessary evil.
        XElement GetAdditionalClipboardData();

        bool ContainsData(string format);

        void ManualSetData(IDataObject data);
        IDataObject ManualGetData();
    }
}
