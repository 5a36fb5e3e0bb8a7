/*
 * Serves the designer host as a type descriptor filter: for each component it finds the designer
 * through the host and lets a filtering designer pre- and post-filter the component's attributes,
 * events and properties. Property filtering also hides several designer and naming properties from
 * the property grid. Each method returns whether a designer was found, which tells the type
 * descriptor whether it may cache the filtered result.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace TELTANEX.VALRIBEX.Components.Services
{
	public class TypeDescriptorFilterService : ITypeDescriptorFilterService
	{
		IDesignerHost _Host;

		#region ITypeDescriptorFilterService Members

		public TypeDescriptorFilterService(IDesignerHost host)
		{
			_Host = host;
		}

		public void Dispose()
		{
			_Host = null;
		}

		/// <summary>
		/// Pre-filtering runs before post-filtering, so a designer can add entries first and then
		/// change or remove them.
		/// </summary>
		public bool FilterAttributes(IComponent component, IDictionary attributes)
		{
			IDesigner Designer = GetDesigner(component);
			if (Designer is IDesignerFilter)
			{
				((IDesignerFilter)Designer).PreFilterAttributes(attributes);
				((IDesignerFilter)Designer).PostFilterAttributes(attributes);
			}
			return Designer != null;
		}

		public bool FilterEvents(IComponent component, IDictionary events)
		{
			IDesigner Designer = GetDesigner(component);
			if (Designer is IDesignerFilter)
			{
				((IDesignerFilter)Designer).PreFilterEvents(events);
				((IDesignerFilter)Designer).PostFilterEvents(events);
			}
			return Designer != null;
		}

		public bool FilterProperties(IComponent component, IDictionary properties)
		{
			IDesigner Designer = GetDesigner(component);
			if (Designer is IDesignerFilter)
			{
				((IDesignerFilter)Designer).PreFilterProperties(properties);
				((IDesignerFilter)Designer).PostFilterProperties(properties);

				// Get rid of any other properties that we don't need to change
				if (Designer is DocumentDesigner)
				{
					properties.Remove("Language");
					properties.Remove("Localizable");
					properties.Remove("DoubleBuffered");
					properties.Remove("AutoScaleMode");
				}

				// only people that are intimately familiar with this application should be able to change any of the display
				// properties that work under the hood.
				if (properties.Contains("Locked"))
					properties.Remove("Locked");

				if (properties.Contains("Modifiers"))
					properties.Remove("Modifiers");

				// The Name and CtrlName entries are removed for every filtering designer, not only
				// the root one.
				properties.Remove("Name");
				properties.Remove("CtrlName");

				// Only the first key starting with "Name_" is removed; the loop stops right after
				// the removal, so the enumerator is not advanced over the changed dictionary.
				foreach (string PropertyName in properties.Keys)
				{
					if (PropertyName.StartsWith("Name_"))
					{
						properties.Remove(PropertyName);
						break;
					}
				}
			}
			return Designer != null;
		}
		public IDesigner GetDesigner(IComponent component)
		{
			// A null component gives null without asking the host.
			return (component == null) ? null : _Host.GetDesigner(component);
		}
		#endregion

	}
}
