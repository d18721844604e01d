/*
 * Runs the event log and database appenders against a real store and reads back what they wrote.
 * The event log test logs three events and checks each entry's source, type, text and event id. It
 * then adds a second appender for the same source under another log name and checks where the
 * source now points. The database test creates a table in a temporary SQLite file and logs two
 * query events through QueryDatabaseAppender. It then reads the rows back, including one command
 * longer than the column text kept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Welririx.Core.Logging;
using Welririx.Core.Logging.Appender;
using Welririx.Core.Logging.Layout;
using Welririx.Core.Logging.Logger;
using Xunit;

namespace Welririx.Core.Tests {
	// The hosts are Mono's: its local event log store and its SQLite provider.
	public class HostAppenderTests {
		[Fact]
		public void EventLogAppenderWritesEntriesOfItsSource() {
			// A fresh folder per run means the Entries read below hold only this run's three
			// entries.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
			ILog log = LogService.GetLogger("EventLog");
			var logger = (DefaultLogger)log.Logger;
			logger.LogLevel = LogLevel.Info;
			logger.AddAppender(new EventLogAppender("eventlog") { LogName = "Welririx", Source = "WelririxTests", Layout = new QueryLayout() });
			// Built by hand so it can carry an EventID property. The test expects that property to
			// become the entry's InstanceId, 77.
			var numbered = new LoggingEvent(logger.Name, "numbered", LogLevel.Error);
			numbered.AddProperty("EventID", "77");

			log.Info("information");
			log.Warn("warning");
			logger.Log(numbered);
			logger.RemoveAllAppenders();

			Assert.True(EventLog.SourceExists("WelririxTests"));
			var entries = new EventLog("Welririx").Entries.Cast<EventLogEntry>().ToList();
			Assert.All(entries, e => Assert.Equal("WelririxTests", e.Source));
			Assert.Equal(new[] { EventLogEntryType.Information, EventLogEntryType.Warning, EventLogEntryType.Error }, entries.Select(e => e.EntryType).ToArray());
			// QueryLayout ends a bare message with a newline, so each entry's text carries one.
			Assert.Equal(new[] { "information", "warning", "numbered" }.Select(m => m + Environment.NewLine).ToArray(), entries.Select(e => e.Message).ToArray());
			Assert.Equal(77, entries[2].InstanceId);

			// Adding an appender with the same source but another LogName re-registers the source.
			// Afterwards, on the local machine ".", the source resolves to Moved.
			logger.AddAppender(new EventLogAppender("moved") { LogName = "Moved", Source = "WelririxTests", Layout = new QueryLayout() });
			Assert.Equal("Moved", EventLog.LogNameFromSourceName("WelririxTests", "."));
			logger.RemoveAllAppenders();
		}

		[Fact]
		public void QueryDatabaseAppenderInsertsARowAnEvent() {
			IDbConnection connection = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection();
			connection.ConnectionString = "Data Source=" + Path.GetTempFileName();
			connection.Open();
			using (IDbCommand create = connection.CreateCommand()) {
				create.CommandText = "CREATE TABLE main.QUERYLOG (SENDER TEXT, COMMAND TEXT, PARAMETERS TEXT, THREAD TEXT, DATESTARTED DATETIME, DATECOMPLETED DATETIME)";
				create.ExecuteNonQuery();
			}
			// The connection is closed before the appender gets it. The inserts below therefore
			// depend on the appender opening it.
			connection.Close();
			var logger = (DefaultLogger)LogService.GetLogger("Database").Logger;
			var appender = new QueryDatabaseAppender("queries", "main", "QUERYLOG", connection) { ParameterPrefix = '@' };
			logger.AddAppender(appender);
			var started = new DateTime(2026, 12, 10, 8, 30, 15);
			// The second command is 4100 characters long. The read-back expects only its first
			// 4000 characters to be stored.
			string[] commands = { "select @id, @name", new string('c', 4100) };
			string thread = null;

			foreach (string command in commands) {
				var loggingEvent = new LoggingEvent(logger.Name, "query", LogLevel.Error);
				loggingEvent.AddProperty("SENDER", "tests");
				loggingEvent.AddProperty("COMMAND", command);
				// The dictionary is stored flattened as name='value'; pairs, here
				// id='7';name='x';.
				loggingEvent.AddProperty("PARAMETERS", new Dictionary<string, object> { { "id", 7 }, { "name", "x" } });
				loggingEvent.AddProperty("DATESTARTED", started);
				// No THREAD property is set. The test expects that column to come from the event's
				// ThreadName.
				thread = loggingEvent.ThreadName;
				logger.Log(loggingEvent);
				// After each single-row insert, the appender's ReturnValue is expected to be 1.
				Assert.Equal(1, appender.ReturnValue);
			}
			logger.RemoveAllAppenders();

			connection.Open();
			using (IDbCommand select = connection.CreateCommand()) {
				select.CommandText = "SELECT SENDER, COMMAND, PARAMETERS, THREAD, DATESTARTED, DATECOMPLETED FROM main.QUERYLOG ORDER BY rowid";
				using (IDataReader reader = select.ExecuteReader()) {
					foreach (string stored in new[] { commands[0], commands[1].Substring(0, 4000) }) {
						Assert.True(reader.Read());
						Assert.Equal("tests", reader.GetString(0));
						Assert.Equal(stored, reader.GetString(1));
						Assert.Equal("id='7';name='x';", reader.GetString(2));
						Assert.Equal(thread, reader.GetString(3));
						Assert.Equal(started, reader.GetDateTime(4));
						// No DATECOMPLETED property was given, so the column is expected to stay
						// NULL.
						Assert.True(reader.IsDBNull(5));
					}
					Assert.False(reader.Read());
				}
			}
			connection.Close();
		}
	}
}
