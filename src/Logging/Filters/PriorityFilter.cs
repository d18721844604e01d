/*
 * Returns true for events whose level is at or above LogLevel, using LogLevel's >= operator; the
 * threshold can be changed after construction.
 */
#region


#endregion

namespace Welririx.Core.Logging.Filters {
	public class PriorityFilter : LogFilter {
		#region Public Properties

		public LogLevel LogLevel { get; set; }

		#endregion Public Properties

		#region constructors

		public PriorityFilter(string name, LogLevel level) : base(name) {
			LogLevel = level;
		}

		#endregion constructors

		#region LogFilter Members

		public override bool Filter(LoggingEvent entry) {
			return Filter(entry.Level);
		}

		#endregion LogFilter Members

		public bool Filter(LogLevel level) {
			return level >= LogLevel;
		}
	}
}
