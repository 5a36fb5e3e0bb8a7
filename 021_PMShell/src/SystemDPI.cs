namespace PMShell
{
    using System;
    using System.Drawing;

    /// <summary>
    /// The screen's dot density, as the shell checks it at start.
    /// </summary>
    public static class SystemDPI
    {
        public static bool Is96DPI
        {
            get
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return Math.Abs(graphics.DpiX - 96f) < 0.5f && Math.Abs(graphics.DpiY - 96f) < 0.5f;
                }
            }
        }
    }
}
