/*
 * Keeps a shared static registry of loggers and looks them up by name, ignoring case. A name with
 * no match gets a new default logger, which is then registered.
 */
using System.Collections.Generic;
using Welririx.Core.Logging.Appender;
using Welririx.Core.Logging.Logger;

namespace Welririx.Core.Logging
{
	public class LogService
	{
		private static List<ILog> _loggers = new List<ILog>();

		/// <summary>
		/// Copies the list under the lock, so callers can iterate the snapshot while other threads
		/// add loggers.
		/// </summary>
		public static ILog[] Loggers
		{
			get
			{
				ILog[] loggers = null;
				lock (_loggers)
					loggers = _loggers.ToArray();
				return loggers;
			}
		}


		public static ILog GetLogger(string name)
		{
			ILog logger = null;
			// A null or empty name is never matched, so each such call creates and registers a new
			// logger.
			if (!string.IsNullOrEmpty(name))
			{
				var loggers = Loggers;
                foreach (ILog log in loggers)
				{
					if (string.Compare(log.Logger.Name, name, true) == 0){
						logger = log;
						break;
					}
				}
			}
			if (logger == null){
				logger = CreateLogger(name);
				lock (_loggers)
					_loggers.Add(logger);
			}
			return logger;
		}

		private static ILog CreateLogger(string name)
		{
			// The one-argument DefaultLogger constructor starts the logger at LogLevel.Error.
			ILogger logger = new DefaultLogger(name);
			return new DefaultLog(logger);
		}
	}
}
