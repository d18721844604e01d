#region

using System.Diagnostics;

#endregion

namespace Welririx.Core.Logging.Filters {
	/// <summary>
	/// log filter that writes to the IDebugger interface.
	/// 
	/// We use IDebugger to allow people to write to the debug console (or debug file output)
	/// but not require a dependancy on specific namespace (like DebugView).
	/// </summary>
	public class DebuggerFilter : LogFilter {
		#region constructors

		public DebuggerFilter(string name) : base(name) {

		}

		#endregion constructors

		#region LogFilter Members

		/// <summary>
		/// The event itself is not inspected. Everything passes only while a debugger is attached
		/// and logging.
		/// </summary>
		public override bool Filter(LoggingEvent entry) {
			return Debugger.IsAttached && Debugger.IsLogging();
		}

		#endregion LogFilter Members
	}
}
