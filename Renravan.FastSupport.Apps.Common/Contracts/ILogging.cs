/*
 * Contract for writing one log message; Android registers its Logging class.
 */
namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface ILogging
    {
        void WriteLog(string LogMessage);
    }
}
