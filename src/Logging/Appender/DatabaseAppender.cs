#region

using System.Data;
using System.Diagnostics;

#endregion

namespace Welririx.Core.Logging.Appender {

	/// <summary>
	/// Base for appenders that write each event on a shared connection, using a command built by
	/// the subclass.
	/// </summary>
	public abstract class DatabaseAppender : AbstractAppender {
		#region constructors

		/// <summary>
		/// An empty schema or table is rejected as well, since both are needed to name the target.
		/// </summary>
		protected DatabaseAppender(string name, string schema, string table, IDbConnection connection)
			: base(name) {
			if (connection == null)
				throw new System.ArgumentNullException("connection");
			if (string.IsNullOrEmpty(schema))
				throw new System.ArgumentNullException("schema");
			if (string.IsNullOrEmpty(table))
				throw new System.ArgumentNullException("table");

			Schema = schema;
			Table = table;
			Connection = connection;
	}

		#endregion constructors

		#region Public Properties

		public IDbConnection Connection { get; private set; }

		public int ReturnValue { get; private set; }

		public virtual string Schema { get; private set; }

		public virtual string Table { get; private set; }

		public char? ParameterPrefix { get; set; }

		#endregion Public Properties

		#region AbstractAppender Members

		protected override void Append(LoggingEvent loggingEvent) {
			// Locking on the connection makes appenders that share one connection run their
			// appends one at a time.
			lock (Connection) {
				try {
					if (Connection.State == ConnectionState.Closed)
						Connection.Open();

					// assume that anyone who overrides this method will be
					// in charge of freeing unused resources.
					using (IDbCommand cmd = CreateCommand(loggingEvent)) {
						cmd.Connection = Connection;

						ReturnValue = cmd.ExecuteNonQuery();
					}
				}
				catch (System.Exception ex) {
					// Failures go to Trace and are swallowed, so a logging error never reaches the
					// caller. ReturnValue then keeps the previous value.
					Trace.WriteLine(ex.ToString());
				}
				finally {
					// The connection is closed after every event, so each append opens it again.
					if (Connection.State != ConnectionState.Closed)
						Connection.Close();
				}
			}
		}

		protected override void Close() {
			if (Connection.State != ConnectionState.Closed)
				Connection.Close();

			base.Close();
		}

		#endregion AbstractAppender Members

		#region Private Methods

		/// <summary>
		/// Create a appropriate IDbCommand for the associated
		/// database connection.  Once the IDbCommand is not longer being
		/// needed, this method will Dispose of it.  
		/// </summary>
		/// <param name="loggingEvent">The log entry that this command has to insert.</param>
		/// <returns></returns>
		protected abstract IDbCommand CreateCommand(LoggingEvent loggingEvent);

		#endregion Private Methods
	}
}
