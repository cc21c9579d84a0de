/*
 * Shows an exception's message through the notificator only when the current application state is
 * in the integration environment; in every other environment nothing is shown.
 */
using Renravan.FastSupport.Apps.Common.Properties;
using Renravan.FastSupport.Apps.Common.Contracts;
using System;

namespace Renravan.FastSupport.Apps.Common.Service
{
	public class ErrorHandler : IErrorHandler
	{
		private readonly IMessageNotificator _Notificator;
		private readonly IApplicationStateService _ApplicationState;

		public ErrorHandler(IMessageNotificator notificator, IApplicationStateService applicationState)
		{
			_Notificator = notificator;
			_ApplicationState = applicationState;
		}

		public void HandleError(Exception exception)
		{
			if (_ApplicationState.Current.Environment == ApplicationEnvironment.Integration)
			{
				_Notificator.ShowMessage(exception.Message);
			}
		}
	}
}
