/*
 * Implements ILogger by writing to the Windows Application event log under the source
 * OpenACProtocolHandler, and logs only the levels given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace OpenACProtocolHandler.Modules
{
	public class WindowsLogger: ILogger
	{
		private EventLog _log;
		/// <summary>
		/// Enabled levels; duplicates in the constructor input collapse, and an empty input
		/// disables all logging.
		/// </summary>
		private HashSet<LogLevel> _levels = new HashSet<LogLevel>();

		public WindowsLogger(IEnumerable<LogLevel> levels)
		{
			foreach(var level in levels)
			{
				_levels.Add(level);
			}

			_log = new EventLog("Application");
			_log.Source = "OpenACProtocolHandler";
		}

		public IDisposable BeginScope<TState>(TState state)
		{
			// Scopes are not supported; a null return still works in a using statement.
			return null;
		}

		public bool IsEnabled(LogLevel logLevel)
		{
			if(_levels.Contains(logLevel))
				return true;

			return false;
		}

		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
		{
			if(!IsEnabled(logLevel))
				return;

			EventLogEntryType logType = EventLogEntryType.Information;

			// Error and Critical map to Error entries, Warning to Warning, and every other level
			// to Information.
			switch(logLevel)
			{
				case LogLevel.Information:
					logType = EventLogEntryType.Information;
					break;
				case LogLevel.Error:
				case LogLevel.Critical:
					logType = EventLogEntryType.Error;
					break;
				case LogLevel.Debug:
					logType = EventLogEntryType.Information;
					break;
				case LogLevel.Warning:
					logType = EventLogEntryType.Warning;
					break;
				case LogLevel.Trace:
					logType = EventLogEntryType.Information;
					break;
				default:
					break;
			}

			var message = formatter(state, exception);

			// Every entry is written with event ID 1000.
			_log.WriteEntry(message, logType, 1000);
		}
	}
}
