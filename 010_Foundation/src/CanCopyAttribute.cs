using System;

namespace Foundation
{
	/// <summary>
	///   This attribute is used to indicate whether or not a property should be copied or serialized.
	///   For example, something read from hardware should set this to false so that it doesn't get copied over to downloaded devices.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class CanCopyAttribute : Attribute
	{
		/// <summary>
		/// Pass false for values that must not be copied or serialized.
		/// </summary>
		public CanCopyAttribute(bool canCopy)
		{
			CanCopy = canCopy;
		}

		public bool CanCopy { get; private set; }
	}
}
