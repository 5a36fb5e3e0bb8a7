/*
 * Holds one serializable user record, made of a user type, a password byte array and an optional
 * permission tree, and turns any enum value into display text taken from its DescriptionAttribute.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace PMAccessControl
{
    [Serializable]
    public class PMUser
    {
        private byte[] _password = null;
        private PMUserType _userType;
        private PMUserAccessPermissions _userPermissions = null;

        public PMUser(PMUserType type, byte[] password)
        {
            _userType = type;
            _password = password;
        }

        public PMUserType UserType
        {
            get { return _userType; }
            set { _userType = value; }
        }

        public byte[] Password
        {
            get { return this._password; }
            set { this._password = value; }
        }


        public PMUserAccessPermissions UserPermissions
        {
            get { return _userPermissions; }
            set { _userPermissions = value; }
        }

        public override string ToString()
        {
            return GetEnumerationDescription(UserType);
        }

        public static string GetEnumerationDescription(Enum enumValue)
        {
            // Finds the enum's field by the value's name and reads that field's
            // DescriptionAttribute.
            var fi = enumValue.GetType().GetField(enumValue.ToString());
            var attributes = 
                (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
            {
                // Only the text after the first colon is returned when a colon exists, e.g.
                // "Group:Save File" gives "Save File" and "A:B:C" gives "B"; otherwise the whole
                // description is used, and with no attribute the enum name.
                var descriptions = attributes[0].Description.Split(':');
                return descriptions.Length > 1 ? descriptions[1] : attributes[0].Description;
            }

            return enumValue.ToString();
        }
    }
}
