using System;
using System.Diagnostics;
using Welririx.Core.Logging;
using Welririx.Core.Logging.Appender;
using Welririx.Core.Logging.Layout;
using Welririx.Core.Logging.Logger;

namespace Welririx.Core.Example {
	// Logs a few events to the console and to the file named by the first argument.
	public static class Program {
		public static void Main(string[] args) {
			ILog log = LogService.GetLogger("Example");
			var logger = (DefaultLogger)log.Logger;
			logger.LogLevel = LogLevel.Info;

			// ConsoleAppender writes through System.Diagnostics.Trace.
			Trace.Listeners.Add(new ConsoleTraceListener());
			logger.AddAppender(new ConsoleAppender("console") { Layout = new BasicLayout() });
			logger.AddAppender(new FileAppender("file") { FileName = args[0], Layout = new BasicLayout() });

			log.Debug("Not written: Debug is below Info.");
			log.Info("Started.");
			log.WarnFormat("Disk {0} is {1}% full.", "/var", 91);
			log.Error("Could not read the settings.", new InvalidOperationException("settings.xml is missing"));

			logger.RemoveAllAppenders();
		}
	}
}
