using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace TELTANEX.VALRIBEX.Components.Services
{
	/// <summary>
	/// Names the controls placed on a panel being designed: the type name followed by the lowest
	/// number that no component of the container uses yet. A valid name starts with a letter or
	/// an underscore and holds only letters, digits and underscores.
	/// </summary>
	public class NameCreationService : INameCreationService, IDisposable
	{
		private DesignSurface _surface;

		public NameCreationService(DesignSurface surface)
		{
			_surface = surface;
		}

		public string CreateName(IContainer container, Type dataType)
		{
			if (container == null)
			{
				IDesignerHost host = (IDesignerHost)_surface?.GetService(typeof(IDesignerHost));
				container = host?.Container;
			}
			int number = 1;
			while (container != null && container.Components[dataType.Name + number] != null)
				number++;
			return dataType.Name + number;
		}

		public bool IsValidName(string name)
		{
			if (string.IsNullOrEmpty(name) || !(char.IsLetter(name[0]) || name[0] == '_'))
				return false;
			foreach (char c in name)
			{
				if (!char.IsLetterOrDigit(c) && c != '_')
					return false;
			}
			return true;
		}

		public void ValidateName(string name)
		{
			if (!IsValidName(name))
				throw new ArgumentException("'" + name + "' is not a valid control name.");
		}

		/// <summary>Lets go of the design surface once the designer closes.</summary>
		public void Dispose()
		{
			_surface = null;
		}
	}
}
