using System;

namespace Foundation
{
	/// <summary>
	/// Holds an image path for the item it marks.
	/// </summary>
	public class IconAttribute : Attribute
	{
		public string IconPath
		{
			get;
			set;
		}

		public IconAttribute(string iconPath)
		{
			IconPath = iconPath;
		}

		/// <summary>
		/// The images ship in the program assembly, which holds this class, whatever assembly is named.
		/// </summary>
		public IconAttribute(string assemblyName, string iconPath)
		{
			IconPath = string.Format("pack://application:,,,/{0};component/{1}", typeof(IconAttribute).Assembly.GetName().Name, iconPath);
		}
	}
}
