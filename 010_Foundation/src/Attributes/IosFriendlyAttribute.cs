using System;

namespace Foundation.Attributes
{
	/// <summary>
	///   This attribute is used to indicate whether or not a property is safe to change using the iOS remote
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class IosFriendlyAttribute : Attribute
	{
		/// <summary>
		/// A marker attribute with no data.
		/// </summary>
		public IosFriendlyAttribute()
		{
		}
	}
}
