// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// starting the framework inside a WPF application. Start hands the UI dispatcher to Execute, takes the assemblies to
// search for views, runs Configure, points IoC at the container methods and hooks the application's startup and
// exit; DisplayRootViewFor creates the root view model through IoC and shows its view in a window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class BootstrapperBase
    {
        private readonly bool _useApplication;
        private bool _started;

        protected BootstrapperBase(bool useApplication = true)
        {
            _useApplication = useApplication;
        }

        protected void Start()
        {
            if (_started)
                return;
            _started = true;

            var application = _useApplication ? Application.Current : null;
            if (application != null)
            {
                application.Startup += OnStartup;
                application.Exit += OnExit;
            }
            StartRuntime();
        }

        protected virtual void StartRuntime()
        {
            var application = Application.Current;
            var dispatcher = application != null ? application.Dispatcher : Dispatcher.CurrentDispatcher;
            Execute.Initialize(action =>
            {
                if (dispatcher.CheckAccess())
                    action();
                else
                    dispatcher.Invoke(action);
            }, DesignerProperties.GetIsInDesignMode(new DependencyObject()));

            ViewLocator.Assemblies.Clear();
            ViewLocator.Assemblies.AddRange(SelectAssemblies());

            Configure();

            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type serviceType, string key)
        {
            return Activator.CreateInstance(serviceType);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type serviceType)
        {
            return new[] { Activator.CreateInstance(serviceType) };
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected void DisplayRootViewFor<TViewModel>(IDictionary<string, object> settings = null)
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(typeof(TViewModel), null), null, settings);
        }
    }
}
