/*
 * Edit cycle for measurement settings: load from the model, check whether it is dirty, validate
 * with an error message, then accept or cancel the changes.
 */
using System.Windows;
using System.Windows.Controls;
using Foundation;

namespace Foundation.Interfaces
{
    public interface IHaveMeasurementChange
    {
        bool IsDirty { get; }
        bool Validate(out string errorMessage);
        bool AcceptChanges();
        void CancelChanges();

        void LoadDataFromModel();
    }
}
