/*
 * Supplies dialog options as a name-to-value dictionary and reports whether the user chose to
 * proceed.
 */
using System.Collections.Generic;
using System.Windows;

namespace Foundation.Interfaces
{
    public interface ISubConfigurationWarningDialogViewModel
    {
        Dictionary<string, object> DialogOptions();
        bool UserWishesToProceed { get; }
    }
}
