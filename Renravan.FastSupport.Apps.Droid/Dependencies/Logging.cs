/*
 * Appends each message to Write.txt in a Library/Caches folder, creating the folder when it is
 * missing. Each message is preceded by a newline. Any error is printed to the console and rethrown
 * to the caller.
 */
using Renravan.FastSupport.Apps.Common.Contracts;
using System;
using System.IO;
namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    class Logging : ILogging
    {
        public void WriteLog(string LogMessage)
        {
            try
            {
                // The ".." resolves one level above the personal folder before descending into
                // Library/Caches.
                string sdCardPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "..", "Library", "Caches");
                if (!Directory.Exists(sdCardPath))
                {
                    Directory.CreateDirectory(sdCardPath);
                }
                string localPath = Path.Combine(sdCardPath, "Write.txt");
                // Two separate appends, so each message starts on its own line.
                File.AppendAllText(localPath, "\n");
                File.AppendAllText(localPath, LogMessage);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

    }
}
