namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Creates the control a panel file names by type. The assembly name written in older files
    /// is that of the library the controls came from; the type is looked up in this program
    /// first, then in the loaded assemblies.
    /// </summary>
    public static class SerializationControlFactory
    {
        public static Control CreateControl(string type, string assembly)
        {
            Type t = typeof(SerializationControlFactory).Assembly.GetType(type);
            if (t == null)
            {
                foreach (var loaded in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = loaded.GetType(type);
                    if (t != null)
                        break;
                }
            }
            return t == null ? null : Activator.CreateInstance(t) as Control;
        }
    }
}
