/*
 * Places view models on an Infragistics XamRibbon and handles mode-entered messages. Items are
 * added or released for a RibbonTabs value, or added alone for composition. Tabs can be selected
 * or checked for visibility, and CurrentlySelectedTab is nullable. Controls are found by tab,
 * group and name, and menu items under a group and caption are replaced, with an Action for each
 * item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Infragistics.Windows.Ribbon;

namespace Foundation.Interfaces
{
	public interface IRibbonComposer : IHandleModeChanged<IModeEnteredMessage>
	{
		/// <summary>
		/// Add the specified viewModel to the ribbon; composition will take place!
		/// </summary>
		/// <param name="viewModel"></param>
		void Add(object viewModel);

		void Add(RibbonTabs tab, object viewModel);
		void Release(RibbonTabs tab, object viewModel);
		void SelectTab(RibbonTabs tab);
		void ReplaceMenuItems<T>(IEnumerable<T> items, Action<T> action, RibbonGroups menuGroup, string menuCaption) where T : class;
		bool IsTabVisible(RibbonTabs tab);
		RibbonTabs? CurrentlySelectedTab { get; }
		XamRibbon Ribbon { get; }
		Control FindControl(RibbonTabs tab, RibbonGroups group, string name);
	}
}
