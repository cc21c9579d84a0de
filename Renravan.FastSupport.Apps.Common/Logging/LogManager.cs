/*
 * Hands out a new Logger for each name or type name, and all of them write into one static, capped
 * list with the newest entry first. Write stamps each message with the local time and the logger's
 * name. It drops the message entirely when App.IsAppStore is true. The format overloads pass
 * through string.Format, which throws on a malformed format string. Fatal flattens aggregate and
 * inner exceptions into separate Error entries, because Category has no fatal level.
 */
using System;
using System.Collections.ObjectModel;

namespace Renravan.FastSupport.Apps.Common.Logging
{
	public static class LogManager
	{
        public static ILogger GetLogger(string name)
        {
        	return new Logger(name);
        }

        public static ILogger GetLogger<T>()
        {
        	return GetLogger(typeof(T).Name);
        }

        internal class Logger : ILogger
		{
        	private readonly string _Name;
        	/// <summary>
        	/// Static, so every Logger shares this one list whatever its name; index 0 always holds
        	/// the most recent entry.
        	/// </summary>
        	private static readonly ObservableCollection<LogMessage> _LogMessages = new ObservableCollection<LogMessage>();
            private static readonly object _Locker = new object();

            public Logger(string name)
			{
				_Name = name;
			}

			public ObservableCollection<LogMessage> LogMessages
			{
				get { return _LogMessages; }
			}

			private void Write(string message, LogMessage.Category level)
			{
       			if (App.IsAppStore) { return; }

       			// Example: a logger named Sync produces a first line with the timestamp and Sync,
       			// then the message on the next line.
       			var formattedMessage = $"{DateTime.Now} {_Name}\n{message}";
				AddLogMessage(new LogMessage { Message = formattedMessage, Level = level});
			}

        	public void Info(string message)
        	{
        		Write(message, LogMessage.Category.Info);
        	}

			public void Info(string format, params object[] args)
			{
				Info(string.Format(format, args));
			}

			public void Warning(string message)
        	{
        		Write(message, LogMessage.Category.Warning);
        	}

			public void Warning(string format, params object[] args)
			{
				Warning(string.Format(format, args));
			}

			public void Error(string message)
        	{
        		Write(message, LogMessage.Category.Error);
        	}

			public void Error(string format, params object[] args)
			{
				Error(string.Format(format, args));
			}

			public void Debug(string message)
        	{
        		Write(message, LogMessage.Category.Debug);
        	}

			public void Debug(string format, params object[] args)
			{
				Debug(string.Format(format, args));
			}

			public void Fatal(Exception exception)
			{
				// An AggregateException adds no entry of its own; each inner exception goes
				// through a recursive call, so nested aggregates are flattened too.
				if(exception is AggregateException ae)
				{
					foreach (var innerException in ae.InnerExceptions)
					{
						Fatal(innerException);
					}
					return;
				}

				// Walks the InnerException chain from the outermost exception inward, one Error
				// entry each; because entries are inserted at 0, the innermost message ends up on
				// top.
				for (var currentException = exception; currentException != null; currentException = currentException.InnerException)
				{
					Error(currentException.Message);
				}
			}

        	private void AddLogMessage(LogMessage logMessage)
			{
				// The static lock keeps trimming and inserting together, so concurrent loggers
				// cannot interleave them on the shared list.
				lock (_Locker)
				{
					// Trims the oldest entries down to 100 before inserting, so the list holds at
					// most 101 entries; for example, 101 entries drop to 100, then the insert
					// brings them back to 101.
					while (LogMessages.Count > 100)
					{
						LogMessages.RemoveAt(LogMessages.Count - 1);
					}
					LogMessages.Insert(0, logMessage);
				}
			}
		}
	}

    public class LogMessage
    {
        public string Message { get; set; }

        public Category Level { get; set; }

        public enum Category
        {
            Info,
            Warning,
            Error,
            Debug
        }
	}
}
