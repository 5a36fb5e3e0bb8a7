using System;

namespace Foundation.Attributes
{
	/// <summary>
	///   This attribute is used to indicate whether or not a property is settable or read only based on
	///   a situational property
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class SituationalReadonlyAttribute : Attribute
	{
		/// <summary>
		/// Names the property that decides whether the marked property is read-only.
		/// </summary>
		public SituationalReadonlyAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}

		/// <summary>
		/// The name of the toggling (situational) property
		/// </summary>
		public string PropertyName { get; private set; }
	}
}
