/*
 * Maps level names to LogLevel values. AddLevel locks the dictionary and throws on a duplicate
 * name. The indexers throw for an unknown name, and a lookup by LogLevel goes through its Name.
 */
#region

using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;

#endregion

namespace Welririx.Core.Logging {
	public sealed class LogLevelMap {
		private IDictionary<string, LogLevel> _levelMap = new Dictionary<string, LogLevel>(5);

		public LogLevelMap() { }

		public LogLevel this[string name] {
			get { return _levelMap[name]; }
		}

		public LogLevel this[LogLevel level] {
			get { return this[level.Name]; }
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public void AddLevel(LogLevel level) {
			lock (_levelMap) {
				_levelMap.Add(level.Name, level);
			}
		}
	}
}
