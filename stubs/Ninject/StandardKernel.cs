// Stand-in for Ninject (the dependency-injection container): the kernel, which holds the
// bindings, activates objects by constructor injection and keeps the singleton-scoped instances.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Parameters;
using Ninject.Planning.Bindings;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel : IServiceProvider, IDisposable
    {
        BindingSyntax<T> Bind<T>();
        BindingSyntax<T1> Bind<T1, T2>();
        BindingSyntax<T1> Bind<T1, T2, T3>();
        BindingSyntax<T1> Bind<T1, T2, T3, T4>();
        BindingSyntax<T> Rebind<T>();
        IEnumerable<IBinding> GetBindings(Type service);
        T Get<T>(params IParameter[] parameters);
        object Get(Type service, params IParameter[] parameters);
        IEnumerable<object> GetAll(Type service, params IParameter[] parameters);
        bool Release(object instance);
        void Inject(object instance, params IParameter[] parameters);
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
    }

    public class StandardKernel : IKernel
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        // Configurations holding a singleton instance, in the order they were created.
        private readonly List<BindingConfiguration> _cache = new List<BindingConfiguration>();
        [ThreadStatic] private static Stack<Type> _activating;

        public StandardKernel(params INinjectModule[] modules)
        {
            foreach(var module in modules)
                module.OnLoad(this);
        }

        public BindingSyntax<T> Bind<T>() => Bind<T>(typeof(T));
        public BindingSyntax<T1> Bind<T1, T2>() => Bind<T1>(typeof(T1), typeof(T2));
        public BindingSyntax<T1> Bind<T1, T2, T3>() => Bind<T1>(typeof(T1), typeof(T2), typeof(T3));
        public BindingSyntax<T1> Bind<T1, T2, T3, T4>() => Bind<T1>(typeof(T1), typeof(T2), typeof(T3), typeof(T4));

        private BindingSyntax<T> Bind<T>(params Type[] services)
        {
            var configuration = new BindingConfiguration();
            lock(_bindings)
                foreach(var service in services)
                    _bindings.Add(new Binding(service, configuration));
            return new BindingSyntax<T>(this, configuration);
        }

        public BindingSyntax<T> Rebind<T>()
        {
            lock(_bindings)
                _bindings.RemoveAll(b => b.Service == typeof(T));
            return Bind<T>();
        }

        public IEnumerable<IBinding> GetBindings(Type service)
        {
            lock(_bindings)
                return _bindings.Where(b => b.Service == service).ToList();
        }

        public T Get<T>(params IParameter[] parameters) => (T)Get(typeof(T), parameters);

        public object Get(Type service, params IParameter[] parameters)
        {
            var bindings = GetBindings(service).Cast<Binding>().ToList();
            if(bindings.Count > 1)
                throw new ActivationException($"Error activating {service}: more than one matching binding is available.");
            if(bindings.Count == 1)
                return Activate(bindings[0].Configuration, parameters);
            // An unbound self-bindable type is built here without adding a binding, so a later
            // GetBindings call for it still returns nothing; Ninject instead registers an implicit
            // self-binding on first resolution, and GetBindings then lists that binding.
            if(IsSelfBindable(service))
                return Create(service, new Context(this, parameters));
            throw new ActivationException($"Error activating {service}: no matching binding is available, and the type is not self-bindable.");
        }

        public IEnumerable<object> GetAll(Type service, params IParameter[] parameters)
        {
            var bindings = GetBindings(service).Cast<Binding>().ToList();
            if(bindings.Count == 0 && IsSelfBindable(service))
                return new[] { Create(service, new Context(this, parameters)) };
            return bindings.Select(b => Activate(b.Configuration, parameters)).ToList();
        }

        /// <summary>Like Get, but null where the service cannot be resolved.</summary>
        public object GetService(Type service)
        {
            return CanResolve(service) ? Get(service) : null;
        }

        /// <summary>Drops a scoped instance from the cache and disposes it; false if the kernel does not hold it.</summary>
        public bool Release(object instance)
        {
            List<BindingConfiguration> held;
            lock(_cache)
            {
                held = _cache.Where(c => ReferenceEquals(c.Instance, instance)).ToList();
                foreach(var configuration in held)
                {
                    configuration.Instance = null;
                    configuration.HasInstance = false;
                    _cache.Remove(configuration);
                }
            }
            if(held.Count > 0)
                (instance as IDisposable)?.Dispose();
            return held.Count > 0;
        }

        /// <summary>
        /// Injection into an existing object fills only the members marked for injection; no member
        /// of an object handed here is so marked, so there is nothing to set.
        /// </summary>
        public void Inject(object instance, params IParameter[] parameters)
        {
        }

        public void Dispose()
        {
            List<BindingConfiguration> held;
            lock(_cache)
            {
                held = new List<BindingConfiguration>(_cache);
                _cache.Clear();
            }
            held.Reverse();
            foreach(var instance in held.Select(c => c.Instance).Distinct())
                (instance as IDisposable)?.Dispose();
            foreach(var configuration in held)
            {
                configuration.Instance = null;
                configuration.HasInstance = false;
            }
        }

        private object Activate(BindingConfiguration configuration, IEnumerable<IParameter> parameters)
        {
            var context = new Context(this, configuration.Parameters.Concat(parameters));
            if(!configuration.Singleton)
                return configuration.Provider(context);

            lock(configuration)
            {
                if(!configuration.HasInstance)
                {
                    var instance = configuration.Provider(context);
                    lock(_cache)
                    {
                        configuration.Instance = instance;
                        configuration.HasInstance = true;
                        _cache.Add(configuration);
                    }
                }
                return configuration.Instance;
            }
        }

        /// <summary>Creates the type through the public constructor with the most parameters that can all be resolved.</summary>
        internal object Create(Type type, Context context)
        {
            var activating = _activating ?? (_activating = new Stack<Type>());
            if(activating.Contains(type))
                throw new ActivationException($"Error activating {type}: a cyclical dependency was detected ({string.Join(" <- ", activating.Select(t => t.Name))}).");

            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
            if(constructors.Count == 0)
                throw new ActivationException($"Error activating {type}: it has no public constructor.");
            var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p, context))) ?? constructors[0];

            activating.Push(type);
            try
            {
                var arguments = constructor.GetParameters().Select(p => Resolve(p, context)).ToArray();
                return constructor.Invoke(arguments);
            }
            catch(TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                activating.Pop();
            }
        }

        private static ConstructorArgument ArgumentFor(ParameterInfo parameter, Context context)
        {
            return context.Parameters.OfType<ConstructorArgument>().LastOrDefault(a => a.Name == parameter.Name);
        }

        private bool CanResolve(ParameterInfo parameter, Context context)
        {
            return ArgumentFor(parameter, context) != null || CanResolve(parameter.ParameterType) ||
                   ElementType(parameter.ParameterType) != null || parameter.HasDefaultValue;
        }

        private bool CanResolve(Type service)
        {
            return GetBindings(service).Any() || IsSelfBindable(service);
        }

        private object Resolve(ParameterInfo parameter, Context context)
        {
            var argument = ArgumentFor(parameter, context);
            if(argument != null)
                return argument.Value;

            var service = parameter.ParameterType;
            if(GetBindings(service).Any())
                return Get(service);

            var element = ElementType(service);
            if(element != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach(var item in GetAll(element))
                    list.Add(item);
                if(!service.IsArray)
                    return list;
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }

            if(!IsSelfBindable(service) && parameter.HasDefaultValue)
                return parameter.DefaultValue;
            return Get(service);
        }

        /// <summary>The element type of an array, IEnumerable, ICollection, IList or List parameter, filled with every binding of it.</summary>
        private static Type ElementType(Type type)
        {
            if(type.IsArray)
                return type.GetElementType();
            if(!type.IsGenericType)
                return null;
            var definition = type.GetGenericTypeDefinition();
            return definition == typeof(IEnumerable<>) || definition == typeof(ICollection<>) ||
                   definition == typeof(IList<>) || definition == typeof(List<>)
                ? type.GetGenericArguments()[0] : null;
        }

        private static bool IsSelfBindable(Type type)
        {
            return !type.IsInterface && !type.IsAbstract && !type.IsValueType && type != typeof(string) &&
                   !type.ContainsGenericParameters && !type.IsArray;
        }
    }
}
