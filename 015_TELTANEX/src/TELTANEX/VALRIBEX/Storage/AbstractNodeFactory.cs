using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Makes the devices of the products an assembly holds; each device assembly has one
    /// concrete factory with a parameterless constructor.
    /// </summary>
    public abstract class AbstractNodeFactory
    {
        public abstract IVenueDevice CreateProduct(IProductInfo productInfo, ushort address, XmlTextReader r, IQMessaging messaging);

        /// <summary>
        /// Hands the host the products of the assembly's devices; the program's own products
        /// are loaded by DllLoader itself.
        /// </summary>
        public virtual void LoadProducts(IProductHost host)
        {
        }

        /// <summary>
        /// The assembly's factory; null when it has none.
        /// </summary>
        public static AbstractNodeFactory GetNodeFactoryForAssembly(Assembly assembly)
        {
            if (assembly == null)
            {
                return null;
            }
            Type type = assembly.GetTypes().FirstOrDefault(t => typeof(AbstractNodeFactory).IsAssignableFrom(t)
                && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            return type == null ? null : (AbstractNodeFactory)Activator.CreateInstance(type);
        }
    }

    /// <summary>
    /// The factory of the devices this program makes itself (passive and blank devices): the
    /// product's AssemblyClassName names the device class, made from the saved data when there
    /// is some.
    /// </summary>
    public class StorageNodeFactory : AbstractNodeFactory
    {
        public override IVenueDevice CreateProduct(IProductInfo productInfo, ushort address, XmlTextReader r, IQMessaging messaging)
        {
            Type type = GetType().Assembly.GetType(productInfo.AssemblyClassName, true);
            return (IVenueDevice)(r == null
                ? Activator.CreateInstance(type, address, false, messaging, productInfo)
                : Activator.CreateInstance(type, address, false, messaging, r, productInfo));
        }
    }
}
