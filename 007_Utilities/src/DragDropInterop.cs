using System;
using System.Windows;
using System.Windows.Forms;

namespace Utilities
{
    /// <summary>
    /// Code required to drag-drop data from Windows Forms to WPF and vice-versa
    /// </summary>
    public static class DragDropInterop
    {
        /// <summary>
        /// Get the WPF data item from the context
        /// </summary>
        /// <param name="data">Context wrapper containing the WPF data</param>
        /// <param name="format">Format to return</param>
        /// <returns>The formatted item or null</returns>
        public static object GetWpfDataItem(
            object data,
            string format)
        {
            // Get the internal field called innerData.
            // The belongs to System.Windows.Forms.DataObject (an instance of the Windows Forms data object).
            // The trick is to keep digging into the object to find the data you want.
            try
            {
                // The assembly-qualified name pins the Windows Forms 4.0 assembly. If the type is
                // not found, GetType returns null and the later GetProperty call throws, which the
                // catch below turns into a null result.
                Type winFormsOleConverterType = Type.GetType("System.Windows.Forms.DataObject+OleConverter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                Foundation.TelnetLog.Assert(winFormsOleConverterType != null);

                // Reads a non-public field by reflection, so this depends on the field name inside
                // System.Windows.Forms.DataObject. If the field is absent, innerDataField is null
                // and the call throws into the catch.
                var innerDataField = typeof(System.Windows.Forms.DataObject).GetField("innerData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                var innerData = innerDataField.GetValue(data);
                Foundation.TelnetLog.Assert(innerData != null);

                var oleDataObject = winFormsOleConverterType.GetProperty("OleDataObject");
                // Only when the inner data is the OLE converter wrapper is there a WPF data object
                // to unwrap. Any other inner type means the data did not come from WPF, and null
                // is returned.
                if (oleDataObject.DeclaringType.Equals(innerData.GetType()))
                {
                    var wpfDataObject = (System.Windows.DataObject)oleDataObject.GetValue(innerData, null);
                    Foundation.TelnetLog.Assert(wpfDataObject != null);

                    return wpfDataObject.GetData(format);   // Finally, done!
                }

                return null;
            }
            catch (Exception ex)
            {
                // Every failure is reported and turned into null, so callers must treat null as
                // "no data in this format".
                Foundation.ExceptionTracker.Send(ex);
                return null;
            }
        }

        /// <summary>
        /// extract DraggedObjects from DragEventArgs sent to a FormsControl 
        /// </summary>
        public static object GetWinFormsDataItem(this System.Windows.DragEventArgs e, string format) 
        {
            // Get the internal field called _innerData from System.Windows.DataObject.
            // The trick is to keep digging into the object to find the data you want
            try
            {
                // Mirror of GetWpfDataItem for drops into WPF. It pins PresentationCore 3.0 by
                // name and reads the private _innerData field of System.Windows.DataObject.
                Type wpfOleconverterType = Type.GetType("System.Windows.DataObject+OleConverter, PresentationCore, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
                Foundation.TelnetLog.Assert(wpfOleconverterType != null);

                var _innerDataField = typeof(System.Windows.DataObject).GetField("_innerData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                var _innerData = _innerDataField.GetValue(e.Data);
                Foundation.TelnetLog.Assert(_innerData != null);

                var oleDataObject = wpfOleconverterType.GetProperty("OleDataObject");
                // Only data wrapped by the WPF OLE converter holds a Windows Forms DataObject.
                // Anything else gives null.
                if (oleDataObject.DeclaringType.Equals(_innerData.GetType()))
                {
                    System.Windows.Forms.DataObject olrDataObject = (System.Windows.Forms.DataObject)oleDataObject.GetValue(_innerData, null);
                    Foundation.TelnetLog.Assert(olrDataObject != null);

                    return olrDataObject.GetData(format);
                }

                return null;
            }
            catch (Exception ex)
            {
                Foundation.ExceptionTracker.Send(ex);
                // Unlike the other direction, this path also raises a log failure in addition to
                // reporting the exception.
                Foundation.TelnetLog.Fail("Drag-drop from WinForms to WPF failed.");
                return null;
            }
        }
    }
}
