/*
 * Logger contract with Info, Warning, Error and Debug levels, each taking a plain message or a
 * format with arguments, plus Fatal for exceptions and an observable LogMessages collection.
 */
using System;
using System.Collections.ObjectModel;

namespace Renravan.FastSupport.Apps.Common.Logging
{
	public interface ILogger
	{
		ObservableCollection<LogMessage> LogMessages { get; }
		void Info(string message);
		void Info(string format, params object[] args);
		void Warning(string message);
		void Warning(string format, params object[] args);
		void Error(string message);
		void Error(string format, params object[] args);
		void Debug(string message);
		void Debug(string format, params object[] args);
		void Fatal(Exception exception);
	}
}
