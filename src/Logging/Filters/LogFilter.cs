/*
 * Base for filters: it keeps the name given at construction, read-only afterwards, and leaves the
 * decision on each event to subclasses.
 */
#region


#endregion

namespace Welririx.Core.Logging.Filters {
	/// <summary>
	/// Simple base type for ILogFilter.
	/// </summary>
	public abstract class LogFilter : ILogFilter {
		#region constructors

		public LogFilter(string name) {
			Name = name;
		}
		#endregion constructors

		#region ILogFilter Members

		public abstract bool Filter(LoggingEvent entry);

		public string Name { get; private set; }

		#endregion ILogFilter Members
	}
}
