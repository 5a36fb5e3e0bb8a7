/*
 * Disposable window view model that takes a list of data points through UpdateData.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IMeasurementDisplayViewModel : IWindowViewModel, IDisposable
    {
        void UpdateData(List<IDataPoint> newData);
    }
}
