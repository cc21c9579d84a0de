/*
 * Declares platform calls that open a file path, or an embedded file, outside the app.
 */
namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IActivityManager
    {
        void StartActivity(string filepath);
        void ShowEmbeddedFileExternally(string filename);
    }
}
