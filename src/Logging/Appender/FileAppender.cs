/*
 * Writes each formatted event to a text file through one StreamWriter. Initialize opens the
 * writer, appending if the file exists and creating it otherwise. Close releases it, and
 * ResetWriter swaps it for a new one. AutoFlush defaults to true, so each write is flushed unless
 * the constructor turns that off.
 */
#region

using System;
using System.IO;

#endregion

namespace Welririx.Core.Logging.Appender {
	public class FileAppender : AbstractAppender {
		#region Private Members

		private StreamWriter _writer;

		private bool _autoFlush = true;

		private string _fileName;

		#endregion Private Members

		#region Public Properties

		public bool AutoFlush { get { return _autoFlush; } }

		public string FileName { get { return _fileName; } set { _fileName = value; } }

		#endregion Public Properties

		#region constructors

		public FileAppender()
			: this("FileAppender") {
		}

		public FileAppender(string name)
			: base(name) {
		}

		public FileAppender(string name, bool autoFlush)
			: base(name) {
			_autoFlush = autoFlush;
		}

		#endregion constructors

		#region Private Methods

		/// <summary>
		/// Virtual so that subclasses can change the path before it is opened; a null or empty name
		/// throws an ArgumentException.
		/// </summary>
		protected virtual StreamWriter GetWriter(string fileName) {
			if (string.IsNullOrEmpty(fileName))
				throw new System.ArgumentException("FileName must be provided for a FileAppender");

			FileInfo file = new FileInfo(fileName);
			StreamWriter writer = null;

			if (file.Exists) {
				writer = file.AppendText();
			}
			else {
				writer = file.CreateText();
			}

			writer.AutoFlush = _autoFlush;

			return writer;
		}

		/// <summary>
		/// An ObjectDisposedException is ignored, and other exceptions are printed and rethrown.
		/// Either way, finally clears _writer, so the next Initialize or ResetWriter opens a fresh
		/// writer.
		/// </summary>
		private void CloseWriter() {
			if (_writer != null) {
				try {
					_writer.Close();
				}
				catch (ObjectDisposedException) {
					// No worries - we'll be setting it to null anyways
				}
				catch (Exception ex) {
					// write to the debug output
					System.Console.WriteLine("Failed while closing the writer.  Ex: " + ex.Message);
					throw;
				}
				finally {
					_writer = null;
				}
			}
		}

		/// <summary>
		/// Monitor locks are reentrant, so this can be called from Append, which already holds
		/// SyncRoot, without blocking.
		/// </summary>
		protected void ResetWriter() {
			lock (SyncRoot) {
				CloseWriter();

				_writer = GetWriter(_fileName);
			}
		}

		#endregion Private Methods

		#region AbstractAppend Members

		/// <summary>
		/// When no writer is open the event is dropped, so FileName has to be set before
		/// OnInitialize.
		/// </summary>
		protected override void Append(LoggingEvent loggingEvent) {
			if (_writer != null) {
				FormatLoggingEvent(_writer, loggingEvent);
			}
		}

		protected override void Close() {
			CloseWriter();
		}

		protected override void Initialize() {
			if (_writer == null) {
				_writer = GetWriter(_fileName);
			}
		}

		#endregion AbstractAppend Members
	}
}
