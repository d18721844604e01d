/*
 * A file appender whose file name carries the current time in DatePattern, plus the process id and
 * app-domain id. Each Append works the name out again and reopens the writer whenever it changes.
 * With the default pattern "MM.dd.HH" a new file starts every hour. For example, logs/app.log in
 * process 1234, domain 1 becomes logs/app.<MM>.<dd>.<HH>.pid_1234.did_1.log.
 */
#region

using System;
using System.Diagnostics;
using System.IO;

#endregion

namespace Welririx.Core.Logging.Appender {
	public class RollingFileAppender : FileAppender {
		#region Private Members

		private string _previousFileName;
		#endregion Private Members

		#region Public Properties

		public string DatePattern { get { return _datePattern; } set { _datePattern = value; } }

		public RollingMode RollingStyle { get { return _mode; } set { _mode = value; } }

		public enum RollingMode {Date}
		#endregion Public Properties

		#region constructors

		public RollingFileAppender()
			: this("RollingFileAppender") {
		}

		private string _datePattern = "MM.dd.HH";
		private RollingMode _mode = RollingMode.Date;

		public RollingFileAppender(string name)
			: base(name) {
		}

		public RollingFileAppender(string name, bool autoFlush)
			: base(name, autoFlush) {
		}

		#endregion constructors

		#region Private Methods
		/// <summary>
		/// Stores the name it opens, so that Append compares against the file that is actually
		/// open.
		/// </summary>
		protected override StreamWriter GetWriter(string fileName) {
			return base.GetWriter(_previousFileName = GetModifiedFileName(fileName));
		}

		#endregion Private Methods

		#region AbstractAppender Members

		protected override void Append(LoggingEvent loggingEvent) {
			string fileName = GetModifiedFileName(FileName);

			// Seeds the name when no writer was opened through GetWriter, so the first event does
			// not trigger a reset.
			if (_previousFileName == null) {
				_previousFileName = fileName;
			}

			// Compares without regard to case; a different name, for example after the hour rolls
			// over, closes the current file and opens the new one.
			if (string.Compare(_previousFileName, fileName, true) != 0) {
				_previousFileName = fileName;
				ResetWriter();
			}

			base.Append(loggingEvent);
		}

		#endregion AbstractAppender Members

		#region Private Methods

		private string GetModifiedFileName(string baseFileName) {
			FileInfo baseFile = new FileInfo(baseFileName);
			string modifiedFileName = null;
			string baseFileNameWithoutExtension = Path.GetFileNameWithoutExtension(baseFile.FullName);

			switch (_mode) {
				case RollingMode.Date:
					modifiedFileName = GetDateFileName(baseFileNameWithoutExtension);
					break;
				default:
					throw new NotSupportedException("The RollingMode " + _mode + " is not supported in the RollingFileAppender");
			}

			// The process id and domain id give concurrent processes and app domains separate
			// files.
			return Path.Combine(baseFile.Directory.FullName, string.Format("{0}.pid_{1}.did_{2}{3}", modifiedFileName, Process.GetCurrentProcess().Id, AppDomain.CurrentDomain.Id, baseFile.Extension));
		}

		private string GetDateFileName(string baseFileName) {
			return string.Format("{0}.{1}", baseFileName, DateTime.Now.ToString(_datePattern));
		}



		#endregion Private Methods
	}
}
