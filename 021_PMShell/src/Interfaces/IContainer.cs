namespace PMShell.Interfaces
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The container the bootstrapper hands Caliburn's service lookups to.
    /// </summary>
    public interface IContainer
    {
        void Register();

        object GetInstance(Type serviceType, string key);

        IEnumerable<object> GetAllInstances(Type serviceType);

        void BuildUp(object instance);

        void Release(object instance);

        void FinalCleanup();
    }
}
