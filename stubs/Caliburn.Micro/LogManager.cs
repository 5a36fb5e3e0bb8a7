// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls.
using System;

namespace Caliburn.Micro
{
    public interface ILog
    {
        void Info(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Error(Exception exception);
    }

    public static class LogManager
    {
        private class NullLog : ILog
        {
            public void Info(string format, params object[] args) { }
            public void Warn(string format, params object[] args) { }
            public void Error(Exception exception) { }
        }

        private static readonly ILog Nothing = new NullLog();

        public static Func<Type, ILog> GetLog = type => Nothing;
    }
}
