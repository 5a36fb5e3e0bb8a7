using System;

namespace Foundation.Attributes
{
	/// <summary>
	///   This attribute is used to indicate whether or not a property is visible or hidden to the user based on
	///   a situational property
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class SituationalVisibilityAttribute : Attribute
	{
		/// <summary>
		/// Names the property that decides whether the marked property is shown.
		/// </summary>
		public SituationalVisibilityAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}

		/// <summary>
		/// The name of the toggling (situational) property
		/// </summary>
		public string PropertyName { get; private set; }
	}
}
