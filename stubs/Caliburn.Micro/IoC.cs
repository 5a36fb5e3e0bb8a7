// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// the service locator the bootstrapper points at its container.
using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public static class IoC
    {
        public static Func<Type, string, object> GetInstance = (service, key) => { throw new InvalidOperationException("IoC is not initialized."); };
        public static Func<Type, IEnumerable<object>> GetAllInstances = service => { throw new InvalidOperationException("IoC is not initialized."); };
        public static Action<object> BuildUp = instance => { throw new InvalidOperationException("IoC is not initialized."); };

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }
}
