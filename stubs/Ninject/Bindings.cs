// Stand-in for Ninject (the dependency-injection container): bindings, binding syntax, modules,
// parameters and the activation context, written from this program's calls only.
using System;
using System.Collections.Generic;
using Ninject.Activation;
using Ninject.Parameters;

namespace Ninject.Planning.Bindings
{
    public interface IBinding
    {
        Type Service { get; }
    }

    /// <summary>What one Bind call configures; every service of a multi-service Bind shares it, and so shares its scoped instance.</summary>
    internal class BindingConfiguration
    {
        public Func<IContext, object> Provider;
        public bool Singleton;
        public object Instance;
        public bool HasInstance;
        public readonly List<IParameter> Parameters = new List<IParameter>();
    }

    internal class Binding : IBinding
    {
        public Binding(Type service, BindingConfiguration configuration)
        {
            Service = service;
            Configuration = configuration;
        }

        public Type Service { get; }
        public BindingConfiguration Configuration { get; }
    }
}

namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
    }

    internal class Context : IContext
    {
        public Context(IKernel kernel, IEnumerable<IParameter> parameters)
        {
            Kernel = kernel;
            Parameters = new List<IParameter>(parameters);
        }

        public IKernel Kernel { get; }
        public List<IParameter> Parameters { get; }
    }
}

namespace Ninject.Parameters
{
    public interface IParameter
    {
        string Name { get; }
    }

    /// <summary>A value for the constructor parameter of this name, given to the object being activated (not to its dependencies).</summary>
    public class ConstructorArgument : IParameter
    {
        public ConstructorArgument(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }
}

namespace Ninject.Syntax
{
    using Ninject.Planning.Bindings;

    public class BindingSyntax<T>
    {
        private readonly StandardKernel _kernel;
        private readonly BindingConfiguration _configuration;

        internal BindingSyntax(StandardKernel kernel, BindingConfiguration configuration)
        {
            _kernel = kernel;
            _configuration = configuration;
        }

        public BindingSyntax<T> To<TImplementation>() where TImplementation : T
        {
            return To(typeof(TImplementation));
        }

        public BindingSyntax<T> To(Type implementation)
        {
            _configuration.Provider = ctx => _kernel.Create(implementation, (Context)ctx);
            return this;
        }

        public BindingSyntax<T> ToSelf()
        {
            return To(typeof(T));
        }

        public BindingSyntax<T> ToConstant<TImplementation>(TImplementation value) where TImplementation : T
        {
            _configuration.Provider = ctx => value;
            _configuration.Singleton = true;
            return this;
        }

        public BindingSyntax<T> ToMethod(Func<IContext, T> method)
        {
            _configuration.Provider = ctx => method(ctx);
            return this;
        }

        public BindingSyntax<T> InSingletonScope()
        {
            _configuration.Singleton = true;
            return this;
        }

        public BindingSyntax<T> InTransientScope()
        {
            _configuration.Singleton = false;
            return this;
        }

        public BindingSyntax<T> WithConstructorArgument(string name, object value)
        {
            _configuration.Parameters.Add(new ConstructorArgument(name, value));
            return this;
        }
    }
}

namespace Ninject.Modules
{
    using Ninject.Syntax;

    public interface INinjectModule
    {
        void OnLoad(IKernel kernel);
    }

    public abstract class NinjectModule : INinjectModule
    {
        public IKernel Kernel { get; private set; }

        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        public abstract void Load();

        protected BindingSyntax<T> Bind<T>() => Kernel.Bind<T>();
        protected BindingSyntax<T1> Bind<T1, T2>() => Kernel.Bind<T1, T2>();
        protected BindingSyntax<T1> Bind<T1, T2, T3>() => Kernel.Bind<T1, T2, T3>();
        protected BindingSyntax<T1> Bind<T1, T2, T3, T4>() => Kernel.Bind<T1, T2, T3, T4>();
    }
}
