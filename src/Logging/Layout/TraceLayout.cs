#region

using System;
using System.IO;


#endregion

namespace Welririx.Core.Logging.Layout {
	/// <summary>
	/// A trace layout for TraceAppender
	/// 
	/// This layout is intended to write output to Trace window using Console,
	/// Trace, or Debug tools.
	/// </summary>
	public class TraceLayout : ILayout {
		#region LogLayout Members

		/// <summary>
		/// Writes only the properties, one "key: value" line each. The message, level and exception
		/// are not written.
		/// </summary>
		public void Format(TextWriter writer, LoggingEvent loggingEvent) {
			foreach (System.Collections.Generic.KeyValuePair<string, object> pair in loggingEvent.Properties) {
				writer.WriteLine(string.Format("{0}: {1}", pair.Key, pair.Value));
			}
		}

		#endregion LogLayout Members
	}
}
