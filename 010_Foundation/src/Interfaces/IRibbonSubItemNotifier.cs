/*
 * Sends ribbon sub-item notifications, either for an enum type or for a menu item.
 */
using System;

namespace Foundation.Interfaces
{
	public interface IRibbonSubItemNotifier
	{
		void Notify(Type enumType);
		void Notify(object menuItem);
	}
}
