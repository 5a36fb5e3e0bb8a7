using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IMeasurementDisplayViewModel : IWindowViewModel, IDisposable
    {
        void UpdateData(List<IDataPoint> newData);
    }
}
