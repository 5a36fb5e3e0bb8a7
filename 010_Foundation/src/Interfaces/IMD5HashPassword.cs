namespace Foundation.Interfaces
{
    /// <summary>
    /// A password kept only as its MD5 hash.
    /// </summary>
    public interface IMD5HashPassword
    {
        byte[] PasswordHash { get; set; }
        void SetPassword(string password);
        bool CompareHash(byte[] passwordHash);
    }
}
