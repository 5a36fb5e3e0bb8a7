/*
 * Maps DropableControls values to toolbox items once, at construction. Each value's
 * ControlTypeAttribute gives a full type name, and the toolbox item whose TypeName equals that
 * name is stored under the value.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Foundation;
using Foundation.Attributes;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Components;

namespace ControlPanels
{
	public class EnumToToolboxItemMap : IEnumToToolboxItemMap
	{
		private Dictionary<Enum, ToolboxItem> _enumsToToolboxItems;

		public EnumToToolboxItemMap(ControlsToolbox toolbox)
		{
			_enumsToToolboxItems = Build(toolbox);
		}

		/// <summary>
		/// Returns null for a value that has no ControlTypeAttribute or no matching toolbox item.
		/// </summary>
		public ToolboxItem GetToolboxItem(Enum type)
		{
			if (_enumsToToolboxItems.ContainsKey(type))
			{
				return _enumsToToolboxItems[type];
			}
			return null;
		}

		private static Dictionary<Enum, ToolboxItem> Build(ControlsToolbox toolbox)
		{
			var oldTypeToEnum = new Dictionary<string, Enum>();
			PopulateOldNameDictionary(oldTypeToEnum, typeof(DropableControls));

			var result = new Dictionary<Enum, ToolboxItem>();
			PopulateResultDictionary(toolbox, oldTypeToEnum, result);

			return result;
		}

		private static void PopulateResultDictionary(ControlsToolbox toolbox, Dictionary<string, Enum> oldTypeToEnum, Dictionary<Enum, ToolboxItem> result)
		{
			foreach (ToolboxItem vendorToolboxItem in toolbox.GetToolboxItems())
			{
				if (oldTypeToEnum.ContainsKey(vendorToolboxItem.TypeName))
				{
					// Add throws if two values map to the same type name or two toolbox items
					// share one.
					result.Add(oldTypeToEnum[vendorToolboxItem.TypeName], vendorToolboxItem);
				}
			}
		}

		private static void PopulateOldNameDictionary(Dictionary<string, Enum> oldTypeToEnum, Type enumType)
		{
			foreach (Enum enumValue in Enum.GetValues(enumType))
			{
				var controlType = GetControlType(enumValue);
				if (controlType != null)
				{
					// Add throws if two enum values name the same control type.
					oldTypeToEnum.Add(controlType.FullName, enumValue);
				}
			}
		}

		private static Type GetControlType(Enum value)
		{
			ControlTypeAttribute attribute = General.GetEnumAttribute<ControlTypeAttribute>(value);

			if (attribute == null)
			{
				return null;
			}
			return attribute.ControlType;
		}
	}
}
