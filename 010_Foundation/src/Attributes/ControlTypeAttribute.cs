/*
 * Attribute that stores one Type, exposed read-only as ControlType after construction.
 */
using System;

namespace Foundation.Attributes
{
	public class ControlTypeAttribute : System.Attribute
	{
		public ControlTypeAttribute(Type controlType)
		{
			ControlType = controlType;
		}

		public Type ControlType { get; private set; }
	}
}
