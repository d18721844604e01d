/*
 * Sends log events that pass its filters to a named set of appenders, either synchronously or
 * through each appender's async method. A PriorityFilter created at construction holds the level,
 * and setting LogLevel updates every PriorityFilter in the list. Categories decide which appenders
 * get an event. The chosen appenders for each event category are cached, and adding or removing a
 * category clears the whole cache. Appenders are initialized when added and closed when removed or
 * when the logger is disposed. If logging throws, all appenders are closed and removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.Logging.Appender;
using Welririx.Core.Logging.Filters;

namespace Welririx.Core.Logging.Logger
{
	/// <summary>
	/// Default Logger implementation.
	/// </summary>
	public class DefaultLogger : ILogger, IDisposable
	{
		private LogLevel _logLevel = LogLevel.Info;
		private bool _disposed = false;
		private readonly string _name;
		private readonly List<IAppender> _appenders;
		private readonly List<ILogFilter> _filters;
		private readonly List<Category> _categories;
		/// <summary>
		/// Maps an event category to the appenders it resolves to. The empty string key holds the
		/// result for events with no categories.
		/// </summary>
		private readonly IDictionary<string, IEnumerable<IAppender>> _appenderCategoryCache = new Dictionary<string, IEnumerable<IAppender>>();

		public string Name { get { return _name; } }
		public IEnumerable<IAppender> Appenders { get { return _appenders; } }

		public LogLevel LogLevel
		{
			get { return _logLevel; }
			set{
				_logLevel = value;
				// Keeps the level check that ShouldLog runs through PriorityFilter in step with
				// this property.
				foreach (ILogFilter filter in _filters.FindAll(f => f is PriorityFilter))
					((PriorityFilter)filter).LogLevel = _logLevel;
			}
		}

		public IList<ILogFilter> Filters { get { return _filters; } }
		public IEnumerable<Category> Categories { get { return _categories; } }

		public DefaultLogger() : this("root")
		{
		}

		public DefaultLogger(string name) : this(name, LogLevel.Error)
		{
		}

		/// <summary>
		/// The field starts at Info, but this constructor always overwrites it, so the three-step
		/// chain leaves the level at Error.
		/// </summary>
		public DefaultLogger(string name, LogLevel logLevel)
		{
			_name = name;
			_logLevel = logLevel;
			_appenders = new List<IAppender>();
			_filters = new List<ILogFilter>();
			_categories = new List<Category>();
			AddDefaultFilters();
		}

		~DefaultLogger()
		{
			Dispose();
		}

		public void Log(LoggingEvent loggingEvent)
		{
			Log(loggingEvent, null, false);
		}

		public void Log(LogLevel level, object message, Exception exception)
		{
			Log(new LoggingEvent(Name, message, level, exception), null, false);
		}

		/// <summary>
		/// Compares by the numeric level. With Error (90) set, Warn (80) gives false and Fatal
		/// (100) gives true.
		/// </summary>
		public bool IsEnabledFor(LogLevel level)
		{
			return level >= _logLevel;
		}

		/// <summary>
		/// The _disposed flag makes repeated calls close the appenders only once. The finalizer
		/// also calls this method.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed){
				RemoveAllAppenders();
				_disposed = true;
            }
			GC.SuppressFinalize(this);
		}

		public void LogAsync(LoggingEvent loggingEvent, AsyncCallback callback)
		{
			Log(loggingEvent, callback, true);
		}

		/// <summary>
		/// After any exception from a filter or appender, every appender is closed and removed
		/// before the error is rethrown wrapped in ApplicationException.
		/// </summary>
		private void Log(LoggingEvent loggingEvent, AsyncCallback callback, bool isAsync)
		{
			try{
				if (ShouldLog(loggingEvent)){
					IEnumerable<IAppender> appenders = GetEffectiveAppenders(loggingEvent);
					foreach (IAppender appender in appenders){
						if (isAsync){
							appender.AppendEventAsync(loggingEvent, callback);
						}
						else{
							appender.AppendEvent(loggingEvent);
						}
					}
				}
			}
			catch (Exception e){
				RemoveAllAppenders();
				throw new ApplicationException("Exception while logging", e);
			}
		}

		private IEnumerable<IAppender> GetEffectiveAppenders(LoggingEvent loggingEvent)
		{
			// The category path runs only when both the event and the logger have categories.
			// Otherwise the uncategorized path runs.
			if (loggingEvent.Categories.Count > 0 && _categories.Count > 0){
				List<IAppender> appenders = new List<IAppender>();
				// Results for each event category are appended in turn to one list.
				foreach (string category in loggingEvent.Categories){
					if (!_appenderCategoryCache.ContainsKey(category)){
                        // The second check inside the lock keeps two threads from building the
                        // same entry.
                        lock (_appenderCategoryCache){
							if (!_appenderCategoryCache.ContainsKey(category)){
								// Keeps an appender when its name equals a reference in any
								// registered category. The comparison here is case-sensitive,
								// unlike GetAppender.
								IEnumerable<IAppender> effectiveAppenders = from appender in _appenders
								                                            from cat in _categories
								                                            from appenderReference in cat.AppenderReferences
								                                            where appenderReference == appender.Name
								                                            select appender;
								// An empty result is not cached, so the query runs again on later
								// events with that category.
								if (effectiveAppenders.Count() > 0){
									_appenderCategoryCache[category] = effectiveAppenders.Distinct();
								}
							}
						}
					}
					if (_appenderCategoryCache.ContainsKey(category))
						appenders.AddRange(_appenderCategoryCache[category]);
				}
				return appenders;
			}
			else{
				// Appenders named by some category are left out of uncategorized events. For
				// example, with appenders A and B and one category that references B, only A is
				// used. With no categories, all appenders are used.
				if (!_appenderCategoryCache.ContainsKey(string.Empty)) {
					lock (_appenderCategoryCache) {
						if (!_appenderCategoryCache.ContainsKey(string.Empty)) {
							if (_categories.Count > 0) {
								var categoryReferences = from cat in _categories
								                         from reference in cat.AppenderReferences
								                         select reference;

								IEnumerable<string> effectiveAppenderNames = from appender in _appenders
								                                             select appender.Name;
								effectiveAppenderNames = effectiveAppenderNames.Except(categoryReferences);

								// This query is lazy, so it runs over the current appender list
								// each time the cached value is enumerated.
								_appenderCategoryCache[string.Empty] = from appender in _appenders
								                                       where effectiveAppenderNames.Contains(appender.Name)
								                                       select appender;
							}
							else {
								// This caches the live appender list itself, so appenders added
								// later are seen.
								_appenderCategoryCache[string.Empty] = this.Appenders;
							}
						}
					}
				}

				return _appenderCategoryCache[string.Empty];
			}
		}

		/// <summary>
		/// Run the given LoggingEvent object through all attached filters.
		/// </summary>
		public bool ShouldLog(LoggingEvent loggingEvent)
		{
			// Starts false, so a logger with no filters logs nothing. Each filter must accept the
			// event, and the loop stops at the first one that rejects it.
			bool log = false;
			foreach (ILogFilter filter in _filters){
				log = filter.Filter(loggingEvent);
				if (!log) break;
			}
			return log;
		}

		public void AddAppender(IAppender appender)
		{
			lock (_appenders)
			{
				// A name already present, ignoring case, means the new appender is neither
				// initialized nor added.
				if (GetAppender(appender.Name) == null)
				{
					appender.OnInitialize();
					_appenders.Add(appender);
				}
			}
		}

		/// <summary>
		/// Matches by the list's equality check, not by name. The appender is closed before it is
		/// removed.
		/// </summary>
		public void RemoveAppender(IAppender appender)
		{
			lock (_appenders)
			{
				if (_appenders.Contains(appender))
				{
					appender.OnClose();
					_appenders.Remove(appender);
				}
			}
		}

		public void RemoveAppender(string name)
		{
			lock (_appenders){
				IAppender appender = GetAppender(name);
				if (appender != null && _appenders.Contains(appender)){
					appender.OnClose();
					_appenders.Remove(appender);
				}
			}
		}

		public void RemoveAllAppenders()
		{
			lock (_appenders)
			{
				// Going backwards lets RemoveAt run without shifting the entries still to be
				// visited.
				for (int i = _appenders.Count - 1; i >= 0; i--)
				{
					_appenders[i].OnClose();
					_appenders.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Compares names ignoring case. If several match, the last one is returned. A null or
		/// empty name returns null.
		/// </summary>
		public IAppender GetAppender(string name)
		{
			IAppender a = null;
			if (!string.IsNullOrEmpty(name))
			{
				foreach (IAppender appender in _appenders)
				{
					if (string.Compare(appender.Name, name, true) == 0)
						a = appender;
				}
			}
			return a;
		}

		/// <summary>
		/// Checking again under the lock stops a duplicate add. The cache is cleared because the
		/// category list determines the cached appenders.
		/// </summary>
		public void AddCategory(Category category)
		{
			if (!_categories.Contains(category)){
				lock (_categories){
					if (!_categories.Contains(category)){
						lock (_appenderCategoryCache){
							_categories.Add(category);
							_appenderCategoryCache.Clear();
						}
					}
				}
			}
		}

		/// <summary>
		/// Mirrors AddCategory. Removing a category changes the appenders each key resolves to, so
		/// the whole cache is cleared.
		/// </summary>
		public void RemoveCategory(Category category)
		{
			if (_categories.Contains(category)){
				lock (_categories){
					if (_categories.Contains(category)){
						lock (_appenderCategoryCache){
							_categories.Remove(category);
							_appenderCategoryCache.Clear();
						}
					}
				}
			}
		}

		private void AddDefaultFilters()
		{
			_filters.Add(new PriorityFilter("DefaultPriorityFilter", _logLevel));
		}
	}
}
