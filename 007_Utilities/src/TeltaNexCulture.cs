using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Utilities
{
    /// <summary>
    /// The cultures of the program: venue files and settings are written and read in one fixed
    /// culture, whatever the user's; the user's culture is the one the program started in.
    /// Push/Pop switch the calling thread to the serialization culture and back.
    /// </summary>
    public static class TeltaNexCulture
    {
        private static readonly CultureInfo _userCulture = Thread.CurrentThread.CurrentCulture;

        [System.ThreadStatic]
        private static Stack<CultureInfo> _pushedCultures;

        public static CultureInfo SerializationCulture
        {
            get { return CultureInfo.InvariantCulture; }
        }

        public static CultureInfo UserCulture
        {
            get { return _userCulture; }
        }

        public static void PushSerializationVenueCulture()
        {
            if (_pushedCultures == null)
                _pushedCultures = new Stack<CultureInfo>();
            _pushedCultures.Push(Thread.CurrentThread.CurrentCulture);
            Thread.CurrentThread.CurrentCulture = SerializationCulture;
        }

        /// <summary>
        /// Goes back to the culture the thread had before the matching push.
        /// </summary>
        public static void PopVenueCulture()
        {
            if (_pushedCultures != null && _pushedCultures.Count > 0)
                Thread.CurrentThread.CurrentCulture = _pushedCultures.Pop();
        }
    }
}
