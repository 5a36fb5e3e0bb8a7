/*
 * Disposable view model with a settable WPF Visibility.
 */
using System;
using System.Windows;

namespace Foundation.Interfaces
{
    public interface ICombinableGroupEditButtonViewModel : IDisposable
    {
        Visibility Visibility { get; set; }
    }
}
