using System;
using System.Security.Cryptography;
using System.Text;
using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// A password kept only as its MD5 hash. The empty password is the hash of the empty text.
    /// </summary>
    [Serializable]
    public class MD5HashPassword : IMD5HashPassword
    {
        public static readonly byte[] EmptyPassword = hashPassword(string.Empty);

        /// <summary>
        /// Hashes the given password text.
        /// </summary>
        public MD5HashPassword(string password)
        {
            SetPassword(password);
        }

        /// <summary>
        /// Takes a hash that was made before (a copied user, or a hash read from a file).
        /// </summary>
        public MD5HashPassword(byte[] passwordHash)
        {
            PasswordHash = passwordHash;
        }

        public byte[] PasswordHash { get; set; }

        public void SetPassword(string password)
        {
            PasswordHash = hashPassword(password);
        }

        public bool CompareHash(byte[] passwordHash)
        {
            return PasswordHash != null && passwordHash != null && PasswordHash.Length == passwordHash.Length
                   && AreEqual(PasswordHash, passwordHash, PasswordHash.Length);
        }

        public static byte[] hashPassword(string password)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
            }
        }

        /// <summary>
        /// True when the first <paramref name="length"/> bytes of both arrays are the same.
        /// </summary>
        public static bool AreEqual(byte[] first, byte[] second, int length)
        {
            if (first == null || second == null || first.Length < length || second.Length < length)
                return false;
            for (int i = 0; i < length; i++)
            {
                if (first[i] != second[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when no password is set: no hash at all, or the hash of the empty password.
        /// </summary>
        public static bool IsEmpty(byte[] passwordHash)
        {
            return passwordHash == null || passwordHash.Length == 0
                   || (passwordHash.Length == EmptyPassword.Length && AreEqual(passwordHash, EmptyPassword, EmptyPassword.Length));
        }
    }
}
