/*
 * Declares typed searches of a WPF element tree: down to children, up to parents, optionally
 * filtered by a predicate, and from a point relative to a UIElement.
 */
using System;
using System.Collections.Generic;
using System.Windows;


namespace Foundation.Interfaces
{
	public interface IVisualTreeUtility
	{
		T FindChild<T>() where T : DependencyObject;
		T FindChild<T>(Func<T, bool> predicate) where T : DependencyObject;
		IEnumerable<T> FindChildren<T>(Func<T, bool> predicate) where T : DependencyObject;
		/// <summary>
		/// Reports success as the returned bool and hands the match back through the out parameter.
		/// </summary>
		bool TryFindChild<T>(out T foundChild) where T : DependencyObject;
		bool TryFindChild<T>(Func<T, bool> predicate, out T foundChild) where T : DependencyObject;
		T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject;
		T TryFindParent<T>() where T : DependencyObject;
		T TryFindParent<T>(Func<T, bool> predicate) where T : DependencyObject;
	}
}
