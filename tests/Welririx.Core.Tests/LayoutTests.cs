/*
 * Formats hand-built events through each layout into a StringWriter and compares the exact text.
 * Covered are QueryLayout's command and parameter lines, the timestamp prefix written by
 * BasicLayout and ResultLayout, TraceLayout's one line per property, and ResultLayout's level and
 * message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welririx.Core.Logging;
using Welririx.Core.Logging.Layout;
using Xunit;

namespace Welririx.Core.Tests {
	public class LayoutTests {
		private static string Format(ILayout layout, LoggingEvent loggingEvent) {
			var writer = new StringWriter();
			layout.Format(writer, loggingEvent);
			return writer.ToString();
		}

		[Fact]
		public void QueryLayoutWritesTheCommandAndItsParameters() {
			var query = new LoggingEvent("Layouts", "no command");
			// Formatted before COMMAND is added, so this result shows the bare-message form.
			string message = Format(new QueryLayout { IncludeParameters = true }, query);
			query.AddProperty("COMMAND", "select @id");
			query.AddProperty("PARAMETERS", new Dictionary<string, object> { { "@id", 7 }, { "@name", null }, { "@long", new string('x', 600) } });

			Assert.Equal("no command" + Environment.NewLine, message);
			Assert.Equal("Command: select @id" + Environment.NewLine, Format(new QueryLayout(), query));
			// Each value is quoted, null is written as {null}, and the 600-character value is cut
			// to 500. Only the first pair is prefixed with "Parameters: ".
			Assert.Equal(string.Join(Environment.NewLine, "Command: select @id", "Parameters: @id='7'", "@name='{null}'", "@long='" + new string('x', 500) + "'", ""),
				Format(new QueryLayout { IncludeParameters = true }, query));
		}

		[Fact]
		public void BasicAndResultLayoutsWriteTheHourOfTheDay() {
			var afternoon = new LoggingEvent(new LoggingEvent.LoggingEventData { Message = "late", TimeStamp = new DateTime(2026, 12, 11, 14, 5, 0) });

			// Day comes first, then month and a two-digit year, followed by a 24-hour time to the
			// millisecond. So hour 14 is written as 14, not 02.
			Assert.StartsWith("[11/12/26, 14:05:00.000]", Format(new BasicLayout(), afternoon));
			Assert.StartsWith("[11/12/26, 14:05:00.000]", Format(new ResultLayout(), afternoon));
		}

		[Fact]
		public void TraceLayoutWritesPropertiesAndResultLayoutTheMessage() {
			var loggingEvent = new LoggingEvent("Layouts", "the result", LogLevel.Warn);
			loggingEvent.AddProperty("first", 1);
			loggingEvent.AddProperty("second", "two");

			Assert.Equal("first: 1" + Environment.NewLine + "second: two" + Environment.NewLine, Format(new TraceLayout(), loggingEvent));
			Assert.EndsWith("Warn-: the result" + Environment.NewLine, Format(new ResultLayout(), loggingEvent));
			// A null message with an exception leaves nothing after the level. ResultLayout does
			// not print the exception.
			Assert.EndsWith("Error-: " + Environment.NewLine, Format(new ResultLayout(), new LoggingEvent("Layouts", null, LogLevel.Error, new Exception("only"))));
		}
	}
}
