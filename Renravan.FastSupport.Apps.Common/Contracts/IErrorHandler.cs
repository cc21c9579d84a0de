/*
 * Declares one entry point that receives an exception to handle.
 */
using System;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
	public interface IErrorHandler
	{
		void HandleError(Exception exception);
	}
}
