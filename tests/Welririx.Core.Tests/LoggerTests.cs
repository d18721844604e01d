/*
 * Tests the logger core through LogService and DefaultLogger: lookup by name, level ordering and
 * filtering, appender registration by name, categories, asynchronous logging, and failure on a bad
 * appender. Most results are read back from temporary files written by FileAppenders with
 * QueryLayout, one message per line. GetLogger hands out one shared log per name. Each test
 * therefore uses its own name and removes its appenders when done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Welririx.Core.Logging;
using Welririx.Core.Logging.Appender;
using Welririx.Core.Logging.Filters;
using Welririx.Core.Logging.Layout;
using Welririx.Core.Logging.Logger;
using Xunit;

namespace Welririx.Core.Tests {
	public class LoggerTests {
		// QueryLayout writes the bare message of an event that has no COMMAND property.
		internal static FileAppender MessageFile(string name) {
			return new FileAppender(name) { FileName = Path.GetTempFileName(), Layout = new QueryLayout() };
		}

		[Fact]
		public void GetLoggerGivesOneLogForANameInAnyCase() {
			ILog log = LogService.GetLogger("Service.Names");
			ILog other = LogService.GetLogger("Service.Other");

			// Lookup ignores case, so SERVICE.names returns the same instance as Service.Names.
			Assert.Same(log, LogService.GetLogger("SERVICE.names"));
			Assert.NotSame(log, other);
			Assert.Contains(log, LogService.Loggers);
			Assert.Contains(other, LogService.Loggers);
		}

		[Fact]
		public void LogWritesEventsAtOrAboveTheLoggersLevel() {
			ILog log = LogService.GetLogger("Facade.Levels");
			var logger = (DefaultLogger)log.Logger;
			logger.LogLevel = LogLevel.Warn;
			var file = new FileAppender("file") { FileName = Path.GetTempFileName(), Layout = new BasicLayout() };
			logger.AddAppender(file);
			var exception = new InvalidOperationException("boom");

			log.Debug("debug");
			log.Info("info");
			log.Warn("warn", exception);
			log.ErrorFormat("error {0}", 42);
			// With a null message, BasicLayout writes only the exception after the level.
			log.Fatal(null, exception);
			logger.RemoveAllAppenders();

			string[] lines = File.ReadAllLines(file.FileName);
			Assert.False(log.IsDebugEnabled);
			Assert.True(log.IsWarnEnabled);
			// Debug and Info are below Warn, leaving three lines. The Warn line carries " : "
			// followed by the exception text.
			Assert.Equal(3, lines.Length);
			Assert.EndsWith("Warn-: warn : " + exception, lines[0]);
			Assert.EndsWith("Error-: error 42", lines[1]);
			Assert.EndsWith("Fatal-: " + exception, lines[2]);
		}

		[Fact]
		public void LevelsAreOrderedByValue() {
			Assert.True(LogLevel.Debug < LogLevel.Info && LogLevel.Info < LogLevel.Warn);
			Assert.True(LogLevel.Warn < LogLevel.Error && LogLevel.Error < LogLevel.Fatal);
			// Compare places null below every level, All below Debug, and None above Fatal.
			Assert.True(LogLevel.Compare(null, LogLevel.All) < 0);
			Assert.True(LogLevel.Compare(LogLevel.All, LogLevel.Debug) < 0);
			Assert.True(LogLevel.Compare(LogLevel.None, LogLevel.Fatal) > 0);
			// A level with value 80 and a different name compares equal to Warn and equals it.
			// Only the value counts.
			Assert.Equal(0, LogLevel.Compare(new LogLevel(80, "Warning"), LogLevel.Warn));
			Assert.Equal(LogLevel.Warn, new LogLevel(80, "Warning"));

			LogLevelMap map = ((DefaultLog)LogService.GetLogger("Levels.Map")).LogLevelMap;
			Assert.Same(LogLevel.Fatal, map["Fatal"]);
			// An unknown name throws rather than returning null.
			Assert.Throws<KeyNotFoundException>(() => map["Verbose"]);
		}

		[Fact]
		public void AppendersAreAddedFoundAndRemovedByName() {
			ILog log = LogService.GetLogger("Appenders.Names");
			var logger = (DefaultLogger)log.Logger;
			logger.LogLevel = LogLevel.Info;
			FileAppender main = MessageFile("Main"), twin = MessageFile("MAIN"), second = MessageFile("Second");

			logger.AddAppender(main);
			// Appender names ignore case, so MAIN duplicates Main. The twin is never initialized,
			// and lookup by "main" still finds the first appender.
			logger.AddAppender(twin);
			logger.AddAppender(second);
			Assert.True(main.Initialized);
			Assert.False(twin.Initialized);
			Assert.Same(main, logger.GetAppender("main"));

			log.Info("both");
			logger.RemoveAppender("SECOND");
			log.Info("main only");
			logger.RemoveAllAppenders();
			// Logged after every appender is gone, so this message reaches no file.
			log.Info("nobody");

			// Removing an appender closes it. Second keeps only the line written before its
			// removal.
			Assert.True(second.Closed);
			Assert.Equal(new[] { "both", "main only" }, File.ReadAllLines(main.FileName));
			Assert.Equal(new[] { "both" }, File.ReadAllLines(second.FileName));
		}

		[Fact]
		public void CategorizedEventsGoToTheCategorysAppendersOnly() {
			ILog log = LogService.GetLogger("Categories");
			var logger = (DefaultLogger)log.Logger;
			logger.LogLevel = LogLevel.Info;
			FileAppender audit = MessageFile("audit"), main = MessageFile("main");
			logger.AddAppender(audit);
			logger.AddAppender(main);
			var category = new Category("audit");
			Action<string> logBoth = name => {
				var categorized = new LoggingEvent(logger.Name, name + " categorized");
				categorized.Categories.Add("anything");
				logger.Log(categorized);
				log.Info(name + " plain");
			};

			// While the audit category is registered, the categorized event goes only to the audit
			// appender, even though its own category name is unrelated. The plain event goes only
			// to main. After removal, both appenders get both events.
			logger.AddCategory(category);
			logBoth("with");
			logger.RemoveCategory(category);
			logBoth("without");
			logger.RemoveAllAppenders();

			Assert.Equal(new[] { "with categorized", "without categorized", "without plain" }, File.ReadAllLines(audit.FileName));
			Assert.Equal(new[] { "with plain", "without categorized", "without plain" }, File.ReadAllLines(main.FileName));
		}

		[Fact]
		public void LogAsyncAppendsAndCallsBackWithTheAppender() {
			var logger = (DefaultLogger)LogService.GetLogger("Async").Logger;
			logger.LogLevel = LogLevel.Info;
			FileAppender file = MessageFile("file");
			logger.AddAppender(file);
			IAsyncResult result = null;
			var done = new ManualResetEvent(false);

			// The callback runs asynchronously and the wait caps it at 10 seconds. Its AsyncState
			// is expected to be the appender that handled the event.
			logger.LogAsync(new LoggingEvent(logger.Name, "later"), r => { result = r; done.Set(); });

			Assert.True(done.WaitOne(10000));
			Assert.Same(file, result.AsyncState);
			logger.RemoveAllAppenders();
			Assert.Equal(new[] { "later" }, File.ReadAllLines(file.FileName));
		}

		// Records whether each Append runs while holding the appender's lock.
		private class LockCheckAppender : AbstractAppender {
			public readonly List<bool> Locked = new List<bool>();
			public LockCheckAppender() : base("lockcheck") { }

			protected override void Append(LoggingEvent loggingEvent) {
				// Monitor.IsEntered is true only when the current thread holds the lock on
				// SyncRoot.
				Locked.Add(Monitor.IsEntered(SyncRoot));
			}
		}

		[Fact]
		public void AsyncEventsAreAppendedUnderTheAppendersLock() {
			// Built directly rather than through LogService, so no other test shares it.
			var logger = new DefaultLogger("Locked", LogLevel.Info);
			var appender = new LockCheckAppender();
			logger.AddAppender(appender);
			var done = new ManualResetEvent(false);

			logger.LogAsync(new LoggingEvent(logger.Name, "later"), r => done.Set());

			Assert.True(done.WaitOne(10000));
			// Exactly one Append happened, and it ran while the lock was held.
			Assert.Equal(new[] { true }, appender.Locked);
		}

		[Fact]
		public void LogLevelMovesThePriorityFilterAndDebuggerFilterBlocksWithoutDebugger() {
			var logger = (DefaultLogger)LogService.GetLogger("Filters").Logger;
			var error = new LoggingEvent(logger.Name, "error", LogLevel.Error);

			logger.LogLevel = LogLevel.Fatal;
			// Setting LogLevel changes the level of the single PriorityFilter rather than adding
			// another filter.
			Assert.Equal(LogLevel.Fatal, ((PriorityFilter)logger.Filters.Single()).LogLevel);
			Assert.False(logger.ShouldLog(error));
			logger.LogLevel = LogLevel.Debug;
			Assert.True(logger.ShouldLog(error));

			logger.Filters.Add(new DebuggerFilter("debugger"));
			// The test expects this filter to block the event when no debugger is attached, even
			// though the level allows it.
			Assert.False(logger.ShouldLog(error));
		}

		[Fact]
		public void AnAppenderWithoutLayoutFailsTheLogAndIsRemoved() {
			ILog log = LogService.GetLogger("NoLayout");
			var logger = (DefaultLogger)log.Logger;
			logger.AddAppender(new FileAppender("file") { FileName = Path.GetTempFileName() });

			// The missing layout surfaces when logging, not when the appender is added. It is
			// wrapped in an ApplicationException with the cause as InnerException, and the faulty
			// appender is dropped from the logger.
			var exception = Assert.Throws<ApplicationException>(() => log.Error("lost"));

			Assert.Equal("Exception while logging", exception.Message);
			Assert.Equal("A valid layout must be supplied to the Appender", exception.InnerException.Message);
			Assert.Empty(logger.Appenders);
		}
	}
}
