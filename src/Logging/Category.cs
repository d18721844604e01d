/*
 * Holds the appender names a category refers to, copied into its own list.
 */
#region

using System.Collections.Generic;

#endregion

namespace Welririx.Core.Logging {
	public class Category {
		public Category(string appenderName)
			: this(new[] { appenderName }) {
		}

		public Category(IEnumerable<string> appenderNames) {
			AppenderReferences = new List<string>(appenderNames);
		}

		public ICollection<string> AppenderReferences { get; private set; }
	}
}
