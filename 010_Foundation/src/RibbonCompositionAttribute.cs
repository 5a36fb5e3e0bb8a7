/*
 * Attribute that describes one ribbon tool: its text, tabs, group, order, tool type, size, image
 * and sub-items, plus up to three optional bindings. Each binding pairs a WPF dependency property
 * with a list of enum modes. Six overloads end in the full tab-array overload, which maps the
 * binding enum to a dependency property and filters each mode list down to Enum values. The
 * secondary and tertiary overloads repeat that work inline for a single tab. The menu overload
 * sets only content, order and image, and marks the tool as being in the application menu.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Infragistics.Windows.Ribbon;

namespace Foundation
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
	public class RibbonCompositionAttribute : Attribute
	{
		public string Content { get; protected set; }
		public RibbonTabs[] Tabs { get; protected set; }
		public RibbonGroups Group { get; protected set; }
		public int Order { get; protected set; }
		public ToolType ToolType { get; protected set; }
		public string ImagePath { get; protected set; }
		/// <summary>
		/// Set only when the binding argument is a DependencyPropertyBindingType value; otherwise
		/// it stays null.
		/// </summary>
		public DependencyProperty PropertyToBind { get; protected set; }
		/// <summary>
		/// Null when no mode array was passed; otherwise it holds the Enum entries of that array in
		/// their original order.
		/// </summary>
		public List<Enum> ModesToBindTo { get; protected set; }
		public bool InvertPropertyBinding { get; protected set; }
		public bool UseAndForModeBinding { get; protected set; }
		public DependencyProperty SecondaryPropertyToBind { get; protected set; }
		public List<Enum> SecondaryModesToBindTo { get; protected set; }
		public DependencyProperty TertiaryPropertyToBind { get; protected set; }
		public List<Enum> TertiaryModesToBindTo { get; protected set; }
		public RibbonToolSizingMode Size { get; protected set; }
		/// <summary>
		/// Extra items for the tool. This is null in the application-menu overload and an empty
		/// array in the secondary and tertiary overloads.
		/// </summary>
		public object[] SubItems { get; protected set; }
		public bool IsInApplicationMenu { get; protected set; }

		/// <summary>
		/// Constructs a RibbonCompositionAttribute that resides in the application menu.
		/// </summary>
		/// <param name="content">The tooltip of the attribute.</param>
		/// <param name="order">The order in the menu.</param>
		/// <param name="imagePath">The image path for this tool.</param>
		public RibbonCompositionAttribute(string content, int order, string imagePath)
		{
			Content = content;
			Order = order;
			// Tabs, Group, ToolType, Size and SubItems are not set here, so Tabs and SubItems stay
			// null and the enum properties keep their zero value.
			IsInApplicationMenu = true;
			ImagePath = imagePath;
		}

		/// <summary>
		/// Constructs a RibbonCompositionAttribute that resides on a specific tab.
		/// </summary>
		/// <param name="content">The tooltip of the attribute.</param>
		/// <param name="tab">The tab in the ribbon this item will reside in.</param>
		/// <param name="group">The group this attribute will be placed in.</param>
		/// <param name="order">The order in the menu.</param>
		/// <param name="toolType">The Infragistics tool type for this ribbon item.</param>
		/// <param name="size">The size of this ribbon tool.</param>
		/// <param name="imagePath">The image path for this tool.</param>
		/// <param name="subItems">A list of subitems, which are used in the Xaml mostly.</param>
		public RibbonCompositionAttribute(string content, RibbonTabs tab, RibbonGroups group, int order, ToolType toolType, RibbonToolSizingMode size, string imagePath, params object[] subItems)
			: this(content, new RibbonTabs[] { tab }, group, order, toolType, size, imagePath, null, null, subItems)
		{
		}

		/// <summary>
		/// Constructs a RibbonCompositionAttribute that resides on specific tabs.
		/// </summary>
		/// <param name="content">The tooltip of the attribute.</param>
		/// <param name="tabs">The tabs in the ribbon this item will reside in.</param>
		/// <param name="group">The group this attribute will be placed in.</param>
		/// <param name="order">The order in the menu.</param>
		/// <param name="toolType">The Infragistics tool type for this ribbon item.</param>
		/// <param name="size">The size of this ribbon tool.</param>
		/// <param name="imagePath">The image path for this tool.</param>
		public RibbonCompositionAttribute(string content, RibbonTabs[] tabs, RibbonGroups group, int order, ToolType toolType, RibbonToolSizingMode size, string imagePath, params object[] subItems)
			: this(content, tabs, group, order, toolType, size, imagePath, null, null, subItems)
		{
		}

		/// <summary>
		/// Wraps the single mode in a one-element array. A null mode becomes { null }, which the
		/// full overload filters to an empty ModesToBindTo list, not a null one.
		/// </summary>
		public RibbonCompositionAttribute(string content, RibbonTabs tab, RibbonGroups group, int order, ToolType toolType, RibbonToolSizingMode size,
			string imagePath, object bindingProperty, object modeToBindTo, params object[] subItems)
			: this(content, tab, group, order, toolType, size, imagePath, bindingProperty, new[] { modeToBindTo }, subItems)
		{
		}

		/// <summary>
		/// Turns the single tab into a one-element array and passes every other argument on
		/// unchanged.
		/// </summary>
		public RibbonCompositionAttribute(string content, RibbonTabs tab, RibbonGroups group, int order, ToolType toolType, RibbonToolSizingMode size,
			string imagePath, object bindingProperty, object[] modesToBindTo, params object[] subItems)
			: this(content, new RibbonTabs[] { tab }, group, order, toolType, size, imagePath, bindingProperty, modesToBindTo, subItems)
		{
		}

		/// <summary>
		/// Wraps the mode in a one-element array, as the single-tab form does, for several tabs.
		/// </summary>
		public RibbonCompositionAttribute(string content, RibbonTabs[] tabs, RibbonGroups group, int order, ToolType toolType, RibbonToolSizingMode size,
			string imagePath, object bindingProperty, object modeToBindTo, params object[] subItems)
			: this(content, tabs, group, order, toolType, size, imagePath, bindingProperty, new[] { modeToBindTo }, subItems)
		{
		}

		/// <summary>
		/// The two flags are kept only when a mode array is supplied; with null modes both stay
		/// false whatever was passed.
		/// </summary>
		public RibbonCompositionAttribute(string content, RibbonTabs[] tabs, RibbonGroups group, int order, ToolType toolType, RibbonToolSizingMode size,
			string imagePath, object bindingProperty, bool invertPropertyBinding, bool useAndForModeBinding, object[] modesToBindTo, params object[] subItems)
			: this(content, tabs, group, order, toolType, size, imagePath, bindingProperty, modesToBindTo, subItems)
		{
			if (modesToBindTo != null)
			{
				InvertPropertyBinding = invertPropertyBinding;
				UseAndForModeBinding = useAndForModeBinding;
			}
		}

		/// <summary>
		/// Overloads that pass null for both the binding and the modes reach this one, because null
		/// converts more specifically to object[] than to object; ModesToBindTo then stays null.
		/// </summary>
		public RibbonCompositionAttribute(string content, RibbonTabs[] tabs, RibbonGroups group, int order, ToolType toolType, RibbonToolSizingMode size,
			string imagePath, object bindingProperty, object[] modesToBindTo, params object[] subItems)
		{
			Content = content;
			Tabs = tabs;
			Group = group;
			Order = order;
			ToolType = toolType;
			ImagePath = imagePath;

			// The as-cast and the type test accept only DependencyPropertyBindingType values;
			// another enum type or a non-enum object leaves PropertyToBind null.
			var en1 = bindingProperty as Enum;
			if (en1 is DependencyPropertyBindingType)
			{
				// IsChecked maps to ToggleButton.IsCheckedProperty and IsEnabled to
				// UIElement.IsEnabledProperty; any other member of the enum falls through to
				// VisibilityProperty.
				if (en1.Equals(DependencyPropertyBindingType.IsChecked))
				{
					PropertyToBind = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;
				}
				else if (en1.Equals(DependencyPropertyBindingType.IsEnabled))
				{
					PropertyToBind = UIElement.IsEnabledProperty;
				}
				else
				{
					PropertyToBind = UIElement.VisibilityProperty;
				}
			}

			// Entries that are not Enum values, including nulls, are dropped, so the list can be
			// shorter than the array: { someEnum, "x", null } yields one entry.
			if (modesToBindTo != null)
			{
				ModesToBindTo = new List<Enum>();
				foreach (var obj in modesToBindTo)
				{
					var mode = obj as Enum;
					if (mode != null)
					{
						ModesToBindTo.Add(mode);
					}
				}
			}

			Size = size;
			// When a caller passes no trailing arguments, the params parameter receives an empty
			// array rather than null.
			SubItems = subItems;
		}

		/// <summary>
		/// Single-tab overload with a secondary binding. It repeats the primary translation inline
		/// rather than chaining, so InvertPropertyBinding and UseAndForModeBinding stay false and
		/// the tertiary binding stays null.
		/// </summary>
		public RibbonCompositionAttribute(string content, RibbonTabs tab, RibbonGroups group, int order, ToolType toolType, RibbonToolSizingMode size,
			string imagePath, object bindingProperty, object[] modesToBindTo, object secondaryBindingProperty, object[] secondaryModesToBindTo)
		{

			Content = content;
			Tabs = new RibbonTabs[] { tab };
			Group = group;
			Order = order;
			ToolType = toolType;
			ImagePath = imagePath;
			Size = size;
			// This overload has no params parameter, so SubItems is fixed to an empty array.
			SubItems = new object[0];
			var en1 = bindingProperty as Enum;
			if (en1 is DependencyPropertyBindingType)
			{
				if (en1.Equals(DependencyPropertyBindingType.IsChecked))
				{
					PropertyToBind = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;
				}
				else if (en1.Equals(DependencyPropertyBindingType.IsEnabled))
				{
					PropertyToBind = UIElement.IsEnabledProperty;
				}
				else
				{
					PropertyToBind = UIElement.VisibilityProperty;
				}
			}
			if (modesToBindTo != null)
			{
				ModesToBindTo = new List<Enum>();

				foreach (var obj in modesToBindTo)
				{
					var mode = obj as Enum;
					if (mode != null)
					{
						ModesToBindTo.Add(mode);
					}
				}
			}
			// The secondary binding uses the same enum-to-property mapping, and its mode list
			// follows the same null and filtering rules.
			var en2 = secondaryBindingProperty as Enum;
			if (en2 is DependencyPropertyBindingType)
			{
				if (en2.Equals(DependencyPropertyBindingType.IsChecked))
				{
					SecondaryPropertyToBind = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;
				}
				else if (en2.Equals(DependencyPropertyBindingType.IsEnabled))
				{
					SecondaryPropertyToBind = UIElement.IsEnabledProperty;
				}
				else
				{
					SecondaryPropertyToBind = UIElement.VisibilityProperty;
				}
			}
			if (secondaryModesToBindTo != null)
			{
				SecondaryModesToBindTo = new List<Enum>();

				foreach (var obj in secondaryModesToBindTo)
				{
					var mode = obj as Enum;
					if (mode != null)
					{
						SecondaryModesToBindTo.Add(mode);
					}
				}
			}
		}

		/// <summary>
		/// Repeats the steps of the secondary-binding overload and then adds a tertiary binding.
		/// </summary>
		public RibbonCompositionAttribute(string content, RibbonTabs tab, RibbonGroups group, int order, ToolType toolType, RibbonToolSizingMode size,
			string imagePath, object bindingProperty, object[] modesToBindTo, object secondaryBindingProperty, object[] secondaryModesToBindTo, object tertiaryBindingProperty, object[] tertiaryModesToBindTo)
		{

			Content = content;
			Tabs = new RibbonTabs[] { tab };
			Group = group;
			Order = order;
			ToolType = toolType;
			ImagePath = imagePath;
			Size = size;
			SubItems = new object[0];
			var en1 = bindingProperty as Enum;
			if (en1 is DependencyPropertyBindingType)
			{
				if (en1.Equals(DependencyPropertyBindingType.IsChecked))
				{
					PropertyToBind = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;
				}
				else if (en1.Equals(DependencyPropertyBindingType.IsEnabled))
				{
					PropertyToBind = UIElement.IsEnabledProperty;
				}
				else
				{
					PropertyToBind = UIElement.VisibilityProperty;
				}
			}
			if (modesToBindTo != null)
			{
				ModesToBindTo = new List<Enum>();

				foreach (var obj in modesToBindTo)
				{
					var mode = obj as Enum;
					if (mode != null)
					{
						ModesToBindTo.Add(mode);
					}
				}
			}
			var en2 = secondaryBindingProperty as Enum;
			if (en2 is DependencyPropertyBindingType)
			{
				if (en2.Equals(DependencyPropertyBindingType.IsChecked))
				{
					SecondaryPropertyToBind = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;
				}
				else if (en2.Equals(DependencyPropertyBindingType.IsEnabled))
				{
					SecondaryPropertyToBind = UIElement.IsEnabledProperty;
				}
				else
				{
					SecondaryPropertyToBind = UIElement.VisibilityProperty;
				}
			}
			// The tertiary binding is read only when a secondary mode array is present; with null
			// secondary modes the constructor stops here and both tertiary properties stay null.
			if (secondaryModesToBindTo == null)
			{
				return;
			}
			SecondaryModesToBindTo = new List<Enum>();

			foreach (var obj in secondaryModesToBindTo)
			{
				var mode = obj as Enum;
				if (mode != null)
				{
					SecondaryModesToBindTo.Add(mode);
				}
			}

			// The same mapping a third time, now filling TertiaryPropertyToBind.
			var en3 = tertiaryBindingProperty as Enum;
			if (en3 is DependencyPropertyBindingType)
			{
				if (en3.Equals(DependencyPropertyBindingType.IsChecked))
				{
					TertiaryPropertyToBind = System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;
				}
				else if (en3.Equals(DependencyPropertyBindingType.IsEnabled))
				{
					TertiaryPropertyToBind = UIElement.IsEnabledProperty;
				}
				else
				{
					TertiaryPropertyToBind = UIElement.VisibilityProperty;
				}
			}
			// Null tertiary modes leave TertiaryModesToBindTo null; otherwise non-Enum entries are
			// filtered out as before.
			if (tertiaryModesToBindTo != null)
			{
				TertiaryModesToBindTo = new List<Enum>();
				foreach (var obj in tertiaryModesToBindTo)
				{
					var mode = obj as Enum;
					if (mode != null)
					{
						TertiaryModesToBindTo.Add(mode);
					}
				}
			}
		}
	}
}
