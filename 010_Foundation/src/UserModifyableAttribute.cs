using System;

namespace Foundation
{
	/// <summary>
	///   This attribute is used to indicate whether or not a property can be set by an admin or a non admin
	/// </summary>
	public class UserModifyableAttribute : Attribute
	{
		/// <summary>
		/// Both default values are false unless given. A non-admin may modify by default.
		/// </summary>
		public UserModifyableAttribute(bool adminModifyable, bool nonAdminModifyable = true, bool defaulForAdmin = false, bool defaultForNonAdmin = false)
		{
			AdminModifyable = adminModifyable;
			NonAdminModifyable = nonAdminModifyable;
			DefaultValueForAdmin = defaulForAdmin;
			DefaultValueForNonAdmin = defaultForNonAdmin;
		}

		public bool AdminModifyable { get; private set; }
		public bool NonAdminModifyable { get; private set; }
		public bool DefaultValueForAdmin { get; private set; }
		public bool DefaultValueForNonAdmin { get; private set; }
	}
}
