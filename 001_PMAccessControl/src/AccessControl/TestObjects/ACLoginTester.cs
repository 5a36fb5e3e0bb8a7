namespace AccessControl.TestObjects
{
    /// <summary>
    /// Login credentials handed to the program for an unattended (test) run instead of the login prompt.
    /// </summary>
    public static class ACLoginTester
    {
        public static bool HasCredentails { get; set; }
    }
}
