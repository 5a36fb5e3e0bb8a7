using System;
using Caliburn.Micro;

namespace Foundation
{
	/// <summary>
	/// A Caliburn.Micro logger. Error, Info and Warn currently write nothing.
	/// </summary>
	public class DebugLogger : ILog
	{
		/// <summary>
		/// Logging level settings
		/// </summary>
		private enum LOGGING_LEVEL
		{
			ERROR = 1,
			WARN = 2,
			INFO = 3,
		}

		/// <summary>
		/// This is below every level defined in LOGGING_LEVEL.
		/// </summary>
		private const int _loggingLevel = 0;

		/// <summary>
		/// the type of class using this logger
		/// </summary>
		private readonly Type _type;

		public DebugLogger(Type type)
		{
			_type = type;
		}

		/// <summary>
		/// Adds a timestamp to the logging messages
		/// </summary>
		private string CreateLogMessage(string format, params object[] args)
		{
			// Prefixes the message with the local time in round-trip (ISO 8601) form.
			return string.Format("[{0}] {1}",
				DateTime.Now.ToString("o"),
				string.Format(format, args)
				);
		}

		public void Error(Exception exception)
		{
		}

		public void Info(string format, params object[] args)
		{
		}

		public void Warn(string format, params object[] args)
		{
		}
	}
}
