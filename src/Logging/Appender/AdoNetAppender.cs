#region

using System;

#endregion

namespace Welririx.Core.Logging.Appender {
	//NOTE:
	// This appender will probably be retired.  The QueryDatabaseAppender will probably
	// replace it.  However, this appender may be modified so that it can support users
	// attempting to use multiple db providers.
	public class AdoNetAppender : AbstractAppender {
		#region constructors

		/// <summary>
		/// Uses "AdoNetAppender" as the appender name when none is given.
		/// </summary>
		public AdoNetAppender()
			: this("AdoNetAppender") {
		}

		public AdoNetAppender(string name)
			: base(name) {
		}

		#endregion constructors

		#region AbstractAppend and IAppender Members

		protected override void Append(LoggingEvent loggingEvent) {
			throw new NotImplementedException("The ADONetAppender has not been implemented");
		}

		/// <summary>
		/// There is nothing to open or release, so initialize and close do nothing.
		/// </summary>
		protected override void Close() {
		}

		protected override void Initialize() {
		}

		#endregion AbstractAppend and IAppender Members
	}
}
