namespace PMShell
{
    using System.Collections.Generic;

    /// <summary>
    /// The program-wide desktop settings by name (for example where the help file lies), made once
    /// at start.
    /// </summary>
    public class DeskTopCollection : Dictionary<string, object>
    {
        public static DeskTopCollection Instance { get; private set; }

        public static void CreateInstance()
        {
            if (Instance == null)
            {
                Instance = new DeskTopCollection();
            }
        }
    }
}
