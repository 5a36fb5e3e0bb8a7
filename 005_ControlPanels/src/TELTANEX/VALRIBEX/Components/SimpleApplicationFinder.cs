using System;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;

namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// Finds the application the panel designer works in: the one asked for as the Application
    /// type, whose unsaved-changes flag is the venue's. Any other type finds nothing.
    /// </summary>
    public class SimpleApplicationFinder
    {
        private static readonly SimpleApplicationFinder _instance = new SimpleApplicationFinder();

        private readonly ISimpleApplication _application = new VenueApplication();

        public static SimpleApplicationFinder Instance
        {
            get { return _instance; }
        }

        public ISimpleApplication FindSimpleApplication(Type type)
        {
            return type == typeof(System.Windows.Forms.Application) || type.IsInstanceOfType(_application) ? _application : null;
        }

        private class VenueApplication : ISimpleApplication
        {
            public bool IsDirty
            {
                get { return TeltaNexStorage.IsDirty; }
                set { TeltaNexStorage.IsDirty = value; }
            }
        }
    }
}
