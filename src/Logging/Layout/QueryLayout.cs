#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

#endregion

namespace Welririx.Core.Logging.Layout {
	/// <summary>
	/// This layout is specifically for SQL Query Commands executed via ADO.NET.
	/// Contains specific formatting for LoggingEvent where a property of "Category" and "Category='Command'"
	/// is used.
	/// 
	/// "Command" is assumed to be an IDbCommand type
	/// "Parameters" is assumed to be an IDictionary&lt;string, object&gt; type
	/// </summary>
	public class QueryLayout : ILayout {
		public bool IncludeParameters { get; set; }

		#region ILayout members

		void ILayout.Format(System.IO.TextWriter writer, LoggingEvent loggingEvent) {
			string paramStr = null;

			// Parameters are printed only when IncludeParameters is set. A value that is not a
			// dictionary counts as no parameters.
			if (IncludeParameters && loggingEvent.Properties.ContainsKey("PARAMETERS")) {
				paramStr = GetParameterString(loggingEvent.GetProperty("PARAMETERS") as IDictionary<string, object>);
			}

			if (loggingEvent.Properties.ContainsKey("COMMAND")) {
				if (!string.IsNullOrEmpty(paramStr)) {
					// Write rather than WriteLine, because the parameter string already ends with
					// a line break.
					writer.Write(string.Format("Command: {0}{1}Parameters: {2}", loggingEvent.GetProperty("COMMAND"), Environment.NewLine, paramStr));
				}
				else {
					writer.WriteLine("Command: " + loggingEvent.GetProperty("COMMAND"));
				}
			}
			else {
				// Events without a COMMAND property fall back to the plain message.
				writer.WriteLine(loggingEvent.Message);
			}
		}
		#endregion ILayout members

		#region Private Methods

		//OPTIMIZE: We can pre-calculate the string length
		private static string GetParameterString(IDictionary<string, object> dictionary) {
			if (dictionary == null || dictionary.Count == 0) {
				return string.Empty;
			}

			StringBuilder builder = new StringBuilder(dictionary.Count);
			foreach (KeyValuePair<string, object> pair in dictionary) {
				builder.Append(pair.Key);
				builder.Append("='");

				if (pair.Value == null) {
					builder.Append("{null}");
				}
				else if (pair.Value.ToString().Length > 500) {
					// Values longer than 500 characters are cut to 500, and null values show as
					// {null}.
					builder.Append(pair.Value.ToString().Substring(0, 500));
				}
				else {
					builder.Append(pair.Value.ToString());
				}
				builder.AppendLine("'");
			}

			return builder.ToString();
		}
		#endregion Private Methods
	}
}
