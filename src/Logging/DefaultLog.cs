#region

using System;

using Welririx.Core.Logging.Appender;
using Welririx.Core.Logging.Filters;
using Welririx.Core.Logging.Layout;
using Welririx.Core.Logging.Logger;


#endregion

namespace Welririx.Core.Logging {
	// This might not be a good object, but we needed to create a very
	// easy to use facade class to interact with individual loggers.
	// We expose each type of logger that we have to this object.  This
	// facade is located under Welririx.Core.Logging.DefaultLog
	// which is in the ILog interface.
	public class DefaultLog : ILog {
		#region Private Members

		private readonly ILogger _logger;

		private readonly LogLevelMap _levelMap = new LogLevelMap();
		#endregion Private Members

		/// <summary>
		/// ctor for DefaultLog
		/// </summary>
		/// <param name="logger"></param>
		public DefaultLog(ILogger logger) {
			_logger = logger;

			// Fills the level map during construction, so LogLevelMap is complete by the time the
			// instance is returned.
			Configure();
		}

		#region Public Properties

		public ILogger Logger { get { return this._logger; } }

		#endregion Public Properties

		#region ILog return wrapper members
		public void Debug(object message) {
			_logger.Log(LogLevel.Debug, message, null);
		}

		public void Debug(object message, Exception exception) {
			_logger.Log(LogLevel.Debug, message, exception);
		}

		/// <summary>
		/// The Format overloads build the string before the logger is called, even when the level
		/// is disabled. Check the Is*Enabled properties first when the arguments are costly.
		/// Without a provider, the current culture is used.
		/// </summary>
		public void DebugFormat(string format, params object[] args) {
			_logger.Log(LogLevel.Debug, string.Format(format, args), null);
		}

		/// <summary>
		/// The provider controls how numbers and dates in args are formatted.
		/// </summary>
		public void DebugFormat(IFormatProvider provider, string format, params object[] args) {
			_logger.Log(LogLevel.Debug, string.Format(provider, format, args), null);
		}

		public void Info(object message) {
			_logger.Log(LogLevel.Info, message, null);
		}

		public void Info(object message, Exception exception) {
			_logger.Log(LogLevel.Info, message, exception);
		}

		public void InfoFormat(string format, params object[] args) {
			_logger.Log(LogLevel.Info, string.Format(format, args), null);
		}

		public void InfoFormat(IFormatProvider provider, string format, params object[] args) {
			_logger.Log(LogLevel.Info, string.Format(provider, format, args), null);
		}

		public void Warn(object message) {
			_logger.Log(LogLevel.Warn, message, null);
		}

		public void Warn(object message, Exception exception) {
			_logger.Log(LogLevel.Warn, message, exception);
		}

		public void WarnFormat(string format, params object[] args) {
			_logger.Log(LogLevel.Warn, string.Format(format, args), null);
		}

		public void WarnFormat(IFormatProvider provider, string format, params object[] args) {
			_logger.Log(LogLevel.Warn, string.Format(provider, format, args), null);
		}

		public void Error(object message) {
			_logger.Log(LogLevel.Error, message, null);
		}

		public void Error(object message, Exception exception) {
			_logger.Log(LogLevel.Error, message, exception);
		}

		public void ErrorFormat(string format, params object[] args) {
			_logger.Log(LogLevel.Error, string.Format(format, args), null);
		}

		public void ErrorFormat(IFormatProvider provider, string format, params object[] args) {
			_logger.Log(LogLevel.Error, string.Format(provider, format, args), null);
		}

		public void Fatal(object message) {
			_logger.Log(LogLevel.Fatal, message, null);
		}

		public void Fatal(object message, Exception exception) {
			_logger.Log(LogLevel.Fatal, message, exception);
		}

		public void FatalFormat(string format, params object[] args) {
			_logger.Log(LogLevel.Fatal, string.Format(format, args), null);
		}

		public void FatalFormat(IFormatProvider provider, string format, params object[] args) {
			_logger.Log(LogLevel.Fatal, string.Format(provider, format, args), null);
		}

		/// <summary>
		/// Each Is*Enabled property asks the wrapped logger directly, so the answer follows the
		/// logger's current settings.
		/// </summary>
		public bool IsDebugEnabled {
			get { return _logger.IsEnabledFor(LogLevel.Debug); }
		}

		public bool IsInfoEnabled {
			get { return _logger.IsEnabledFor(LogLevel.Info); }
		}

		public bool IsWarnEnabled {
			get { return _logger.IsEnabledFor(LogLevel.Warn); }
		}

		public bool IsErrorEnabled {
			get { return _logger.IsEnabledFor(LogLevel.Error); }
		}

		public bool IsFatalEnabled {
			get { return _logger.IsEnabledFor(LogLevel.Fatal); }
		}

		#endregion ILog return wrapper members

		#region ILogConfigurator Members

		public LogLevelMap LogLevelMap { get { return _levelMap; } }
		#endregion ILogConfigurator Members

		protected void Configure() {
			// At first glance, it seems odd that we are putting in multiple LogLevels (like Debug and Info).
			// They all seem like they've got the same value.  However, this is done for a loosely typed language
			// (like VB.Net) which we can always do CStr("Debug") as opposed to Debug.ToString()
			_levelMap.AddLevel(LogLevel.All);
			// The order does not matter because entries are keyed by name. Running Configure twice
			// on the same map throws, because AddLevel rejects duplicate names.
			_levelMap.AddLevel(LogLevel.Debug);
			_levelMap.AddLevel(LogLevel.Error);
			_levelMap.AddLevel(LogLevel.Fatal);
			_levelMap.AddLevel(LogLevel.Info);
			_levelMap.AddLevel(LogLevel.Warn);
			_levelMap.AddLevel(LogLevel.None);
		}
	}
}
