using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Action = System.Action;
using Infragistics.Windows.Ribbon;

namespace Foundation.Interfaces
{
	/// <summary>
	/// Describes a ribbon control: where it is placed, how it is bound and which modes it follows.
	/// </summary>
	public interface IRibbonItemModel
	{
		/// <summary>
		/// The text displayed for the control.
		/// </summary>
		string Content { get; }

		object DataContext { get; set; }

		/// <summary>
		/// The ribbon group to which this item belongs.
		/// </summary>
		RibbonGroups Group { get; }

		MemberTypes MemberType { get; }

		/// <summary>
		/// The element name among the parent's children collection.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Sort position of the item within its group.
		/// </summary>
		int Order { get; }

		/// <summary>
		/// Indicates whether the control will be located in the application menu
		/// if one exists.
		/// </summary>
		bool IsInApplicationMenu { get; }

		/// <summary>
		/// Property bound in the listed modes; the secondary property and modes are a second
		/// binding.
		/// </summary>
		DependencyProperty PropertyToBind { get; }
		List<Enum> ModesToBindTo { get; }
		DependencyProperty SecondaryPropertyToBind { get; }
		List<Enum> SecondaryModesToBindTo { get; }
		Type PropertyType { get; }
		RibbonToolSizingMode Size { get; }
		ISubItemActionRouter[] SubItems { get; }
		/// <summary>
		/// Tabs on which the item appears.
		/// </summary>
		RibbonTabs[] Tabs { get; }
		ToolType ToolType { get; }
		string ImagePath { get; }
		Type DeclaringType { get; }
	}
}
