/*
 * A log event is a struct that wraps a plain LoggingEventData record plus the original exception.
 * Properties such as user, thread name, domain, categories and properties fill in missing values
 * the first time they are read and store them in the data. Because this is a value type, those
 * stored values stay only in the copy the getter ran on.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading;

namespace Welririx.Core.Logging
{
	/// <summary>
	/// Represents a single log event
	/// </summary>
	[Serializable]
	public struct LoggingEvent
	{
		/// <summary>
		/// Holds every serializable field. Most getters read from it directly.
		/// </summary>
		private LoggingEventData _data;
		private Exception _exception;

		/// <summary>
		/// Name of the logger where the log message has been generated.
		/// </summary>
		public string LoggerName { get { return _data.LoggerName; } set { _data.LoggerName = value; } }

		public Exception Exception { get { return _exception; } set { _exception = value; } }

		public string Group{ get { return _data.Group; } }

		/// <summary>
		/// Falls back to the current Windows identity name, or an empty string. An empty result
		/// still counts as missing, so the lookup runs again on the next read.
		/// </summary>
		public string User
		{
			get
			{
				if (string.IsNullOrEmpty(_data.UserName)) { WindowsIdentity identity = WindowsIdentity.GetCurrent();
					if(identity != null && !string.IsNullOrEmpty(identity.Name)) { _data.UserName = identity.Name; }
	                else{ _data.UserName = string.Empty; }
				}
				return _data.UserName;
			}
		}

		/// <summary>
		/// Filled on first read, not at construction. It is taken from the thread doing the
		/// reading: its name, or its managed id when it has no name.
		/// </summary>
		public string ThreadName
		{
			get{
				if (string.IsNullOrEmpty(_data.ThreadName))
					_data.ThreadName = Thread.CurrentThread.Name ?? Thread.CurrentThread.ManagedThreadId.ToString();
				return _data.ThreadName;
			}
		}

		public object Message{ get { return _data.Message; } }

		public string Domain
		{
			get
			{
				// Filled on first read with the friendly name of the current application domain.
				if (string.IsNullOrEmpty(_data.Domain)) { _data.Domain = AppDomain.CurrentDomain.FriendlyName; }
				return _data.Domain;
			}
		}

		public object Code { get { return _data.Code; } }

		public LogLevel Level { get { return _data.Level; } }

		/// <summary>
		/// Gets the time of the log event
		/// </summary>
		public DateTime TimeStamp { get { return _data.TimeStamp; } }

		/// <summary>
		/// Gets the categories applied to this log entry.
		/// </summary>
		public ICollection<string> Categories
		{
			// Creates an empty list on first read, so events built from LoggingEventData with null
			// categories still return a usable collection.
			get
			{
				if (_data.Categories == null)
					_data.Categories = new List<string>();
				return _data.Categories;
			}
		}

		public IDictionary<string, object> Properties
		{
			get
			{
				if (_data.Properties == null)
					_data.Properties = new Dictionary<string, object>();
				return _data.Properties;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingEvent"/> struct.
		/// </summary>
		public LoggingEvent(string loggerName, object message) : this(loggerName, message, LogLevel.Info)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingEvent"/> struct.
		/// </summary>
		public LoggingEvent(string loggerName, object message, LogLevel level) : this(loggerName, message, level, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LoggingEvent"/> struct.
		/// </summary>
		public LoggingEvent(string loggerName, object message, LogLevel level, Exception exception)
		{
			// Records DateTime.Now as the timestamp. Only the exception's message goes into the
			// data record, and the full exception is kept in _exception.
			_data.LoggerName = loggerName;
			_data.Message = message;
			_data.Level = level;
			_data.TimeStamp = DateTime.Now;
			_data.Group = null;
			_data.ExceptionString = (exception == null ? null : exception.Message);
			_data.UserName = null;
			_data.Domain = null;
			_data.Code = null;
			_data.Properties = new Dictionary<string, object>();
			_data.ThreadName = null;
			_data.Categories = new List<string>();
			_exception = exception;
		}

		/// <summary>
		/// Takes the record as given, with no exception object. Null fields are left for the lazy
		/// getters to fill.
		/// </summary>
		public LoggingEvent(LoggingEventData eventData)
		{
			_data = eventData;
			_exception = null;
		}

		public override string ToString()
		{
			return _data.Message.ToString();
		}

		/// <summary>
		/// Returns null for a missing key, the same as for a key stored with a null value.
		/// </summary>
		public object GetProperty(string key)
		{
			if (!Properties.ContainsKey(key))
				return null;
			return Properties[key];
		}

		/// <summary>
		/// Overwrites any value already stored under the same key.
		/// </summary>
		public void AddProperty(string key, object value)
		{
			Properties[key] = value;
		}

		/// <summary>
		/// Carries the event's values as public fields. The Exception object is not included;
		/// ExceptionString keeps only its message.
		/// </summary>
		[Serializable]
		public struct LoggingEventData
		{
			public string LoggerName;
			public LogLevel Level;
			public object Message;
			public object Code;
			public string ThreadName;
			public DateTime TimeStamp;
			public string UserName;
			public string ExceptionString;
			public string Domain;
			public string Group;
			public ICollection<string> Categories;
			public IDictionary<string, object> Properties;
		}
	}
}
