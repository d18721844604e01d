/*
 * Tests the console, file and rolling file appenders end to end, through loggers obtained from
 * LogService by name. Console output is captured through a Trace listener. The file test checks
 * that lines are appended after existing text and that a missing file name is refused. The rolling
 * test checks that each message lands in a file whose name carries a date stamp, the process id
 * and the app domain id. Each test removes all appenders at the end, so a named logger starts the
 * next test with none.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Welririx.Core.Logging;
using Welririx.Core.Logging.Appender;
using Welririx.Core.Logging.Layout;
using Welririx.Core.Logging.Logger;
using Xunit;

namespace Welririx.Core.Tests {
	public class AppenderTests {
		[Fact]
		public void ConsoleAppenderTracesEachLevelAndAsksTheColorFilter() {
			ILog log = LogService.GetLogger("Console");
			var logger = (DefaultLogger)log.Logger;
			logger.LogLevel = LogLevel.Info;
			var asked = new List<LogLevel>();
			// The filter records each event's level and returns null. The last assert expects one
			// call per written event, in the order written.
			logger.AddAppender(new ConsoleAppender("console") { Layout = new QueryLayout(), EventColorFilter = e => { asked.Add(e.Level); return null; } });
			var output = new StringWriter();
			var listener = new TextWriterTraceListener(output);
			// Captures whatever the console appender traces. The finally block removes the
			// listener again so it does not collect output from other tests.
			Trace.Listeners.Add(listener);
			try {
				log.Info("console info");
				log.Warn("console warn");
				log.Error("console error");
				log.Fatal("console fatal");
			}
			finally {
				Trace.Listeners.Remove(listener);
				logger.RemoveAllAppenders();
			}

			// Trace prefixes each entry with its event type and id 0. The test expects Fatal to be
			// traced with the same type as Error.
			Assert.Contains("Information: 0 : console info", output.ToString());
			Assert.Contains("Warning: 0 : console warn", output.ToString());
			Assert.Contains("Error: 0 : console error", output.ToString());
			Assert.Contains("Error: 0 : console fatal", output.ToString());
			Assert.Equal(new[] { LogLevel.Info, LogLevel.Warn, LogLevel.Error, LogLevel.Fatal }, asked);
		}

		[Fact]
		public void FileAppenderAppendsToTheFileAndNeedsAFileName() {
			ILog log = LogService.GetLogger("File");
			var logger = (DefaultLogger)log.Logger;
			FileAppender file = LoggerTests.MessageFile("file");
			// This line is already in the file, so the assert shows that the appender appends
			// rather than overwrites.
			File.WriteAllLines(file.FileName, new[] { "already there" });
			logger.AddAppender(file);

			log.Error("appended");
			logger.RemoveAllAppenders();

			Assert.Equal(new[] { "already there", "appended" }, File.ReadAllLines(file.FileName));
			// The missing file name is only caught when the appender is added. Constructing it
			// succeeds.
			var exception = Assert.Throws<ArgumentException>(() => logger.AddAppender(new FileAppender("nameless") { Layout = new QueryLayout() }));
			Assert.Equal("FileName must be provided for a FileAppender", exception.Message);
		}

		[Fact]
		public void RollingFileAppenderWritesToTheFileOfTheCurrentDate() {
			ILog log = LogService.GetLogger("Rolling");
			var logger = (DefaultLogger)log.Logger;
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// The pattern resolves to the second. Sleeping 1100 ms before each message ensures the
			// two messages get different stamps.
			const string pattern = "yyyyMMddHHmmss";
			logger.AddAppender(new RollingFileAppender("rolling") { FileName = Path.Combine(folder, "app.log"), DatePattern = pattern, Layout = new QueryLayout() });
			var written = new List<Tuple<string, string, string>>();
			foreach (string message in new[] { "first", "second" }) {
				Thread.Sleep(1100);
				string before = DateTime.Now.ToString(pattern);
				log.Error(message);
				written.Add(Tuple.Create(before, message, DateTime.Now.ToString(pattern)));
			}
			logger.RemoveAllAppenders();

			// The expected name is the base name, a 14-digit stamp, pid_ with the process id, did_
			// with the app domain id, then the extension. For example:
			// app.<stamp>.pid_<pid>.did_<id>.log.
			var name = new Regex(@"^app\.(\d{14})\.pid_" + Process.GetCurrentProcess().Id + @"\.did_" + AppDomain.CurrentDomain.Id + @"\.log$");
			var files = Directory.GetFiles(folder).Select(Path.GetFileName).ToList();
			Assert.All(files, f => Assert.Matches(name, f));
			foreach (var entry in written) {
				string file = files.Single(f => File.ReadAllLines(Path.Combine(folder, f)).Contains(entry.Item2));
				string date = name.Match(file).Groups[1].Value;
				// The stamp in the chosen file's name must lie between the clock read just before
				// the write and the one just after. Fixed-width digit strings compared ordinally
				// sort like the times they stand for.
				Assert.True(string.CompareOrdinal(entry.Item1, date) <= 0 && string.CompareOrdinal(date, entry.Item3) <= 0, entry.Item2 + " went to " + file);
			}
		}
	}
}
