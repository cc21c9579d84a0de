using System.IO;
using System.Linq;
using Android.Content;
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Dependencies;

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    /// <summary>
    /// Opens files in the phone's viewer; embedded files are first copied to the local folder.
    /// </summary>
    public class ActivityManager : IActivityManager
    {
        private readonly IFileHelper _FileHelper;

        public ActivityManager(IFileHelper fileHelper)
        {
            _FileHelper = fileHelper;
        }

        public void StartActivity(string filepath)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("file://" + filepath));
            MainActivity.CurrentActivity.StartActivity(intent);
        }

        /// <summary>
        /// The name is the embedded file's name in this assembly, e.g. "DemoSolutions.DemoSolution11.pdf".
        /// </summary>
        public void ShowEmbeddedFileExternally(string filename)
        {
            var assembly = typeof(ActivityManager).Assembly;
            var resourceName = assembly.GetManifestResourceNames().First(name => name.EndsWith("." + filename));
            var path = _FileHelper.GetLocalFilePath(filename);
            using (var resource = assembly.GetManifestResourceStream(resourceName))
            using (var file = File.Create(path))
            {
                resource.CopyTo(file);
            }
            StartActivity(path);
        }
    }
}
