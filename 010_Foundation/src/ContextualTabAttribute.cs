/*
 * Marker attribute with no data; only its presence can be checked.
 */
using System;

namespace Foundation
{
	public class ContextualTabAttribute : Attribute
	{
		public ContextualTabAttribute()
		{
		}
	}
}
