/*
 * Owns the application's single Ninject kernel, built from the application modules on first access
 * to Instance, and keeps a table of resolved objects keyed by hash code. Resolve adds an entry and
 * Release removes it. DestroyInstance disposes the kernel, writes whatever is still in the table
 * to debug output, then tears down several other static managers. Rebind and RebindToConstant swap
 * an existing binding at run time, and TupToNinjectExtensions turns name and value pairs into
 * constructor arguments for Resolve.
 */
namespace PMShell
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Diagnostics;
    using AccessControl;
    using Foundation;
    using Foundation.Interfaces;
    using Interfaces;
    using Ninject;
    using Ninject.Parameters;
    using Ninject.Planning.Bindings;
    using Ninject.Syntax;
    using Utilities;
    using PMShell.Modules;
    using TELTANEX.VALRIBEX.Storage;
    using TELTANEX.VALRIBEX.Storage.BLULink;

    public class PMCompositionRoot
    {
        private readonly IKernel _kernel;
        private static PMCompositionRoot _instance;
        /// <summary>
        /// Maps the hash code of each tracked object to its requested type name. Only the first
        /// type name for a given hash is kept, and Release removes entries by hash.
        /// </summary>
        private readonly Dictionary<int, string> _createdObjectHashes;

        public IKernel Kernel => _kernel;

        public bool Registered { get; private set; }

        public static PMCompositionRoot Instance
        {
            get
            {
                // Created lazily on first access; that first caller builds the kernel and sets the
                // application name strings.
                return _instance ?? (_instance = new PMCompositionRoot());
            }
        }

        public static void DestroyInstance()
        {
            if(_instance == null) return;

            _instance._kernel.Dispose();
            // Has to run before _instance is set to null, because it reads the table through
            // _instance.
            ReportRemainingInstances();
            _instance = null;

            AccessControlManager.DestroyInstance();
            PMAccessControl.PMAccessControlManager.DestroyInstance();

            NodeCollectionManager.DestroyInstance();

            SyncAccessor.Release();
        }

        private static void ReportRemainingInstances()
        {
            if(_instance._createdObjectHashes.Count > 0)
            {
                var sb = new StringBuilder();
                foreach(var kvp in _instance._createdObjectHashes)
                {
                    sb.Append("\n");
                    sb.Append("Type: ");
                    sb.Append(kvp.Value);
                    sb.Append("\t\tHash: ");
                    sb.Append(kvp.Key);
                }

                Debug.Write(string.Format
                    (
                        "{0} {1} {2}\n{3}",
                        "The following objects have been resolved",
                        "but never released.  Please make sure they",
                        "get released before execution reaches this point.",
                        sb
                    )
                );
            }
        }

        private PMCompositionRoot()
        {
            TeltaNexApplication.AppName = "Performance Manager";
            TeltaNexStrings.APP_NAME = TeltaNexApplication.AppName;
            TeltaNexStrings.APP_EXTENSION = ".performance";

            _kernel = new StandardKernel
                (
                    new PMApplicationModule(),
                    new PMControlPanelModule(),
                    new PMRibbonModule(),
                    new PMStateMachineModule(),
                    new PMStorageModule(),
                    new PMToolsModule(),
                    new PMVenueModule(),
                    new PMComponents.PMComponentsModule(),
                    new PMWindowManagementModule(),
                    new PMExplorerModule(),
                    new PMNetworkSynchronizationModule(),
                    new PMMeasurementModule()
                );

            Registered = false;
            // Register throws when Registered is already true, so clearing the flag just before
            // makes this first call succeed.
            Register();

            _createdObjectHashes = new Dictionary<int, string>();
        }

        protected virtual void Register()
        {
            // Guards against a second registration, for example a subclass calling Register again.
            if(Registered) throw new InvalidOperationException("Composition Root already registered");

            Registered = true;
        }

        public object Resolve(Type type, bool trackObject = true)
        {
            try
            {
                var result = _kernel.Get(type);
                // With trackObject false the result is never recorded, so it cannot appear in the
                // shutdown report even if it is never released.
                if (trackObject && !_createdObjectHashes.ContainsKey(result.GetHashCode())) _createdObjectHashes.Add(result.GetHashCode(), type.Name); 
                return result;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        public object Resolve(Type type, params Tuple<string, object>[] parms)
        {
            // Each pair becomes a Ninject ConstructorArgument matched by parameter name. For
            // example, ("containerPanelViewModel", vm) fills the constructor parameter of that
            // name with vm.
            var arguments = from tup in parms
                                // let's use an extension method to convert a tuple into a ninject parameter
                            select tup.ToNinjectConsArg();

            var result = _kernel.Get(type, arguments.ToArray());
            if (!_createdObjectHashes.ContainsKey(result.GetHashCode())) _createdObjectHashes.Add(result.GetHashCode(), type.Name); 
            return result;
        }

        public void Release(object instance)
        {
            var hash = instance.GetHashCode();
            // An instance that was never tracked is still handed to the kernel for release.
            if (_createdObjectHashes.ContainsKey(hash)) _createdObjectHashes.Remove(hash); 
            _kernel.Release(instance);
        }

        public void Rebind<T, TU>(bool transientOrSingletonScope)
            where TU : T
        {
            var bindings = _kernel.GetBindings(typeof(T));

            // Only an existing binding is replaced; when T has no binding the call does nothing.
            // true selects transient scope and false selects singleton scope, so Rebind<T,
            // TU>(false) makes every later request for T return one shared TU.
            if(bindings.Any())
            {
                if(transientOrSingletonScope)
                    _kernel.Rebind<T>().To<TU>().InTransientScope();
                else
                    _kernel.Rebind<T>().To<TU>().InSingletonScope();
            }
        }

        public void RebindToConstant<T>(bool transientOrSingletonScope, T constant)
        {
            var bindings = _kernel.GetBindings(typeof(T));

            // Same rule as Rebind: when T has no binding, the constant is not bound.
            if (bindings.Any())
            {
                if (transientOrSingletonScope)
                    _kernel.Rebind<T>().ToConstant(constant).InTransientScope();
                else
                    _kernel.Rebind<T>().ToConstant(constant).InSingletonScope();
            }
        }

        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            return _kernel.GetAll(serviceType);
        }

        public void Inject(object instance)
        {
            _kernel.Inject(instance);
        }
    }

    public static class TupToNinjectExtensions
    {
        /// <summary>
        /// Is it really less code to write an interface for a Func call?
        /// I personally think probably not, in this instance, as we only
        /// have two dependencies.  If we needed it to be abstracted out,
        /// and we had so many dependencies we didn't want to have to account
        /// for them individually, it would be a different story.
        /// I don't know, though, maybe there is some cleaner way to go here.
        /// </summary>
        public static ConstructorArgument ToNinjectConsArg(this Tuple<string, object> tup)
        {
            // Item1 is the constructor parameter name, and Item2 is the value passed to it.
            return new ConstructorArgument(tup.Item1, tup.Item2);
        }
    }
}
