using System;

namespace Foundation.Attributes
{
	[AttributeUsage(AttributeTargets.Property)]
	public class StarSizeAttribute : Attribute
	{
		/// <summary>
		/// Shared instance with weight 1, for properties without the attribute.
		/// </summary>
		public static readonly StarSizeAttribute Default = new StarSizeAttribute(1);

		/// <summary>
		/// A weight relative to other rows or columns. For example, 2 next to 1 takes two thirds of
		/// the space.
		/// </summary>
		public StarSizeAttribute(double size)
		{
			Size = size;
		}

		/// <summary>
		/// how much space in the grid will this take up relative to other rows/columns
		/// </summary>
		public double Size { get; private set; }
	}
}
