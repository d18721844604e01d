/*
 * Base class for appenders: it tracks whether the appender is initialized or closed, runs every
 * write under one lock, and turns events into text through a layout. Callers go through IAppender.
 * OnInitialize runs the subclass Initialize once. AppendEvent and AppendEventAsync reach Append
 * only while the appender is initialized, and they throw once it is closed. OnClose runs Close
 * once and clears the initialized flag. Dispose calls OnClose and then drops the layout.
 */
using System.Globalization;
using Welririx.Core.Logging.Layout;
using System;
using System.IO;

namespace Welririx.Core.Logging.Appender {
	public abstract class AbstractAppender : IAppender {
		private StringWriter _writer;
		private readonly string _name;
		/// <summary>
		/// The one lock object behind the state flags, every Append call and the lazy creation of
		/// the StringWriter; subclasses get it through SyncRoot.
		/// </summary>
		private volatile object _syncRoot = new object();
		private bool _closed;
		private bool _initialized;
		private ILayout _layout;

		protected abstract void Append(LoggingEvent loggingEvent);

		public bool Closed { get { return _closed; } }
		public bool Initialized { get { return _initialized; } }

		public virtual ILayout Layout { get { return _layout; } set { _layout = value; } }

		protected object SyncRoot { get { return _syncRoot; } }

		#region Constructors

		protected AbstractAppender(string name) {
			_name = name;
		}

		protected AbstractAppender(string name, ILayout layout) {
			_name = name;
			_layout = layout;
		}

		#endregion Constructors

		~AbstractAppender() {
			Dispose(false);
		}

		protected virtual void Close() {

		}
		protected virtual void Initialize() {

		}

		/// <summary>
		/// Reuses one StringWriter for every event, so its buffer length is set back to 0 before
		/// each format and the returned string holds only this event's text.
		/// </summary>
		protected virtual string FormatLoggingEvent(LoggingEvent loggingEvent) {
			if (_writer == null) {
				lock (_syncRoot) {
					if (_writer == null) {
						_writer = new StringWriter(CultureInfo.InvariantCulture);
					}
				}
			}

			_writer.GetStringBuilder().Length = 0;

			FormatLoggingEvent(_writer, loggingEvent);

			return _writer.ToString();
		}

		/// <summary>
		/// Throws when no layout is set, so an appender that formats must be given a layout in its
		/// constructor or through Layout before its first write.
		/// </summary>
		protected virtual void FormatLoggingEvent(TextWriter writer, LoggingEvent loggingEvent) {
			if (_layout == null) {
				throw new ApplicationException("A valid layout must be supplied to the Appender");
			}

			_layout.Format(writer, loggingEvent);
		}

		#region Private Methods

		/// <summary>
		/// The closed check and the dispatch happen under the lock. In the async case the lock is
		/// released once the delegate is queued, and the delegate takes the lock again when it
		/// runs.
		/// </summary>
		private void AppendEvent(LoggingEvent loggingEvent, AsyncCallback callback, bool isAsync) {
			lock (_syncRoot) {
				if (_closed) {
					throw new ApplicationException("Attempt to write to closed appender " + _name);
				}

				if (isAsync) {
					AppendAsync(loggingEvent, callback);
				}
				else {
					Append(loggingEvent);
				}
			}
		}

		private void AppendAsync(LoggingEvent loggingEvent, AsyncCallback callback) {
			Action<LoggingEvent> appendAction = e => { lock (_syncRoot) Append(e); };

			// The appender itself is passed as the state object that the callback receives.
			appendAction.BeginInvoke(loggingEvent, callback, this);
		}

		#endregion Private Methods

		#region IDisposable members

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing) {
			if (disposing) {
				((IAppender)this).OnClose();
				_layout = null;
			}
		}

		#endregion IDisposable members

		#region IAppender members

		/// <summary>
		/// Double-checked under the lock, so Close runs at most once even when two threads close
		/// the appender at the same time.
		/// </summary>
		void IAppender.OnClose() {
			if (!_closed) {
				lock (_syncRoot) {
					if (!_closed) {
						Close();

						_closed = true;
						_initialized = false;
					}
				}
			}
		}

		void IAppender.OnInitialize() {
			if (!_initialized) {
				lock (_syncRoot) {
					if (!_initialized) {
						Initialize();

						_initialized = true;
					}
				}
			}
		}

		/// <summary>
		/// An event that arrives before OnInitialize is dropped without an error.
		/// </summary>
		void IAppender.AppendEvent(LoggingEvent loggingEvent) {
			if (_initialized) {
				AppendEvent(loggingEvent, null, false);
			}
		}

		void IAppender.AppendEventAsync(LoggingEvent loggingEvent, AsyncCallback callback) {
			if (_initialized) {
				AppendEvent(loggingEvent, callback, true);
			}
		}

		string IAppender.Name { get { return _name; } }

		#endregion IAppender members
	}
}
