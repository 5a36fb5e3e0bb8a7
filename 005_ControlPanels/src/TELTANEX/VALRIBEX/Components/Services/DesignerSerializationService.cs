/*
 * Wraps the host's ComponentSerializationService, which is looked up again on every call, so the
 * designer can turn components into a store and back for copy, paste and undo. Serialize fills a
 * store and closes it before returning it. Deserialize accepts only such a store and rebuilds its
 * components into the host's container.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace TELTANEX.VALRIBEX.Components.Services
{
	/// <summary>
	/// Turns designed components into a serialization store and back into the designer's
	/// container, through the host's component serialization service (copy, paste, undo).
	/// </summary>
	public class DesignerSerializationService : IDesignerSerializationService
	{
		private readonly IDesignerHost _host;

		public DesignerSerializationService(IDesignerHost host)
		{
			_host = host;
		}

		public ICollection Deserialize(object serializationData)
		{
			var store = serializationData as SerializationStore;
			ComponentSerializationService serializer = Serializer;
			// Data that is not a SerializationStore, or a host with no serializer, gives an empty
			// collection.
			if (store == null || serializer == null)
				return new object[0];
			return serializer.Deserialize(store, _host.Container);
		}

		public object Serialize(ICollection objects)
		{
			ComponentSerializationService serializer = Serializer;
			if (serializer == null)
				return null;
			SerializationStore store = serializer.CreateStore();
			// Disposing the store closes it, so nothing more can be added to it. Objects that are
			// not components are skipped.
			using (store)
			{
				foreach (object component in objects)
				{
					if (component is IComponent)
						serializer.Serialize(store, component);
				}
			}
			return store;
		}

		private ComponentSerializationService Serializer
		{
			get { return (ComponentSerializationService)_host.GetService(typeof(ComponentSerializationService)); }
		}
	}
}
