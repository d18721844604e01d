#region

using System;
using System.Collections.Generic;

using System.Data;

using System.Linq;
using System.Text;

#endregion

namespace Welririx.Core.Logging.Appender {

	/// <summary>
	/// Inserts one row per event into Schema.Table, with one parameter for each name in Columns.
	/// The command is built once and reused.
	/// </summary>
	public class QueryDatabaseAppender : DatabaseAppender {
		/// <summary>
		/// These names serve as the table's columns, as the event property keys, and, with
		/// ParameterPrefix, as the parameter names.
		/// </summary>
		public static readonly string[] Columns = new[] { "SENDER", "COMMAND", "PARAMETERS", "THREAD", "DATESTARTED", "DATECOMPLETED" };

		private string _insertCommand;

		private IDictionary<string, string> _parameterDictionary;

		public QueryDatabaseAppender(string name, string schema, string table, IDbConnection connection)
			: base(name, schema, table, connection) {
		}

		#region AbstractAppender Members

		protected override IDbCommand CreateCommand(LoggingEvent loggingEvent) {
			IDbCommand cmd = Command;

			// Rebuilds the command when none is cached or its parameter count no longer matches
			// Columns (six).
			if (cmd == null || cmd.Parameters.Count != Columns.Length) {
				cmd = Connection.CreateCommand();
				cmd.CommandText = InsertCommand;
				cmd.CommandType = CommandType.Text;

				CreateCommandParameters(cmd, ParameterDictionary);
				Command = cmd;
			}

			// Every parameter is given a value on each call, so the reused command never carries
			// values from the previous event.
			AssignPropertyValues(cmd, loggingEvent, ParameterDictionary);

			return cmd;
		}

		#endregion AbstractAppender Members

		#region Private Methods

		/// <summary>
		/// With the given IDbCommand, set parameter values for the associated LoggingEvent properties.
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="loggingEvent"></param>
		// ReSharper disable SuggestBaseTypeForParameter
		private static void AssignPropertyValues(IDbCommand cmd, LoggingEvent loggingEvent, IDictionary<string, string> parameterDictionary) {
			// ReSharper restore SuggestBaseTypeForParameter
			IDbDataParameter parameter = GetParameterByName(cmd, "THREAD", parameterDictionary);
			parameter.Value = loggingEvent.ThreadName;

			parameter = GetParameterByName(cmd, "DATESTARTED", parameterDictionary);
			// A missing date property becomes DBNull, so the column receives NULL.
			if (loggingEvent.Properties.ContainsKey("DATESTARTED"))
				parameter.Value = loggingEvent.Properties["DATESTARTED"];
			else
				parameter.Value = DBNull.Value;

			parameter = GetParameterByName(cmd, "DATECOMPLETED", parameterDictionary);
			if (loggingEvent.Properties.ContainsKey("DATECOMPLETED"))
				parameter.Value = loggingEvent.Properties["DATECOMPLETED"];
			else
				parameter.Value = DBNull.Value;

			// OPTIMIZE: We need to find a way to eliminate the ToString() calls
			//	to avoid unnecessary garbage memory.  Currently, the Sender is hard coded as a string.
			//The parameters are prone to being strings as well, causing some unecessary garbage memory as well.
			// It is for this reason that we are truncating the Command and Parameters.
			// If we decide to do a direct insert instead of an ORM, then we can actually create remappings of
			//	these fields to longer columns
			parameter = GetParameterByName(cmd, "SENDER", parameterDictionary);
			if (loggingEvent.Properties.ContainsKey("SENDER"))
				parameter.Value = loggingEvent.Properties["SENDER"].ToString();
			else
				parameter.Value = DBNull.Value;

			parameter = GetParameterByName(cmd, "COMMAND", parameterDictionary);
			if (loggingEvent.Properties.ContainsKey("COMMAND")) {
				string value = loggingEvent.Properties["COMMAND"].ToString();
				// Command text is cut to 4000 characters; for example, 4500 characters become the
				// first 4000.
				if (value.Length > 4000) {
					value = value.Substring(0, 4000);
				}
				parameter.Value = value;
			}
			else {
				parameter.Value = DBNull.Value;
			}

			parameter = GetParameterByName(cmd, "PARAMETERS", parameterDictionary);
			if (loggingEvent.Properties.ContainsKey("PARAMETERS")) {
				// PARAMETERS must be an IDictionary<string, object>. A value of any other type is
				// stored as NULL.
				var dictionary = loggingEvent.Properties["PARAMETERS"] as IDictionary<string, object>;
				if (dictionary != null) {
					string value = DictionaryToString(dictionary);
					if (value.Length > 4000) {
						value = value.Substring(0, 4000);
					}
					parameter.Value = value;
				}
				else {
					parameter.Value = DBNull.Value;
				}
			}
			else {
				parameter.Value = DBNull.Value;
			}
		}

		private static IDbDataParameter GetParameterByName(IDbCommand cmd, string name, IDictionary<string, string> parameterDictionary) {
			string paramName = parameterDictionary[name];
			return (IDbDataParameter)cmd.Parameters[paramName];
		}

		// ReSharper disable SuggestBaseTypeForParameter
		private static void CreateCommandParameters(IDbCommand cmd, IDictionary<string, string> parameterDictionary) {
			// ReSharper restore SuggestBaseTypeForParameter

			IDbDataParameter parameter = cmd.CreateParameter();
			// Parameters are added in Columns order. Text columns use AnsiString and the two dates
			// use DateTime.
			parameter.ParameterName = parameterDictionary["SENDER"];
			parameter.DbType = DbType.AnsiString;
			cmd.Parameters.Add(parameter);

			parameter = cmd.CreateParameter();
			parameter.ParameterName = parameterDictionary["COMMAND"];
			parameter.DbType = DbType.AnsiString;
			cmd.Parameters.Add(parameter);

			parameter = cmd.CreateParameter();
			parameter.ParameterName = parameterDictionary["PARAMETERS"];
			parameter.DbType = DbType.AnsiString;
			cmd.Parameters.Add(parameter);

			parameter = cmd.CreateParameter();
			parameter.ParameterName = parameterDictionary["THREAD"];
			parameter.DbType = DbType.AnsiString;
			cmd.Parameters.Add(parameter);

			parameter = cmd.CreateParameter();
			parameter.ParameterName = parameterDictionary["DATESTARTED"];
			parameter.DbType = DbType.DateTime;
			cmd.Parameters.Add(parameter);

			parameter = cmd.CreateParameter();
			parameter.ParameterName = parameterDictionary["DATECOMPLETED"];
			parameter.DbType = DbType.DateTime;
			cmd.Parameters.Add(parameter);
		}

		private static string DictionaryToString(ICollection<KeyValuePair<string, object>> dictionary) {
			if (dictionary.Count == 0) {
				return string.Empty;
			}
			// Each value gets an equal share of 4000 characters; 3 entries give floor(4000/3) =
			// 1333 each. Keys and separators are not counted, so the caller still cuts the whole
			// string to 4000.
			int maxLength = (int)Math.Floor(4000 / (double)dictionary.Count);
			var builder = new StringBuilder(dictionary.Count);
			foreach (var pair in dictionary) {
				builder.Append(pair.Key);
				builder.Append("='");
				if (pair.Value.ToString().Length > maxLength) {
					builder.Append(pair.Value.ToString().Substring(0, maxLength));
				}
				else {
					builder.Append(pair.Value.ToString());
				}
				// Each entry takes the form key='value';, for example id='5';name='x';.
				builder.Append("';");
			}
			return builder.ToString();
		}

		#endregion Private Methods

		#region Protected Properties

		protected virtual string InsertCommand {
			get {
				// Built once and cached, so changing Schema, Table or ParameterPrefix after first
				// use has no effect. With prefix '@' it reads INSERT INTO s.t (SENDER,COMMAND,...)
				// VALUES(@SENDER,@COMMAND,...).
				if (_insertCommand == null) {
					_insertCommand = string.Format(
						"INSERT INTO {0}.{1} ({2}) VALUES({3})",
						Schema,
						Table,
						string.Join(",", ParameterDictionary.Keys.ToArray()),
						string.Join(",", ParameterDictionary.Values.ToArray()));
				}

				return _insertCommand;
			}
		}

		protected virtual IDictionary<string, string> ParameterDictionary {
			get {
				if (_parameterDictionary == null) {
					// Cached on first read, so ParameterPrefix must be set before the first
					// append. Keys and Values enumerate in matching order, which keeps the column
					// list and value list in InsertCommand aligned.
					_parameterDictionary = Columns.ToDictionary(x => x, x => ParameterPrefix == null ? x : ParameterPrefix + x);
				}

				return _parameterDictionary;
			}
		}

		#endregion Protected Properties

		/// <summary>
		/// This is the IDbCommand that is being used to insert into the database.
		/// The issue is that this thing is a sealed class, so you can't extend it.
		/// We need to ensure that we cache this stuff, however, because most SqlCommands
		/// are supposed to cached and re-used.
		/// </summary>
		private IDbCommand Command { get; set; }
	}
}
