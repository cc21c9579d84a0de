using Renravan.FastSupport.Apps.Common.Dependencies;
using System;
using System.IO;
using Xamarin.Forms;

[assembly: Dependency(typeof(Renravan.FastSupport.Apps.Droid.Dependencies.FileHelper))]

namespace Renravan.FastSupport.Apps.Droid.Dependencies
{
    /// <summary>
    /// Caller paths are used as given, and methods that write first create any missing parent
    /// directories.
    /// </summary>
    public class FileHelper : IFileHelper
    {
        /// <summary>
        /// Get the cache directory below the personal folder of the app. The directory is created if it does not exist yet.
        /// </summary>
        /// <returns>The absolute path to the cache directory.</returns>
        public string GetLocalBaseDirectory()
        {
            // This is the "Library/Caches" folder under the Personal folder. It is created on
            // first use.
            var returnVal = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Caches");
            if (!Directory.Exists(returnVal)) Directory.CreateDirectory(returnVal);
            return returnVal;
        }

        

        public string GetLocalFilePath(string filename)
        {
            return Path.Combine(this.GetLocalBaseDirectory(), filename);
        }

        public byte[] GetByteArrayFromPath(string pathToFile)
        {
            return File.ReadAllBytes(pathToFile);
        }

        /// <summary>
        /// Move a file. If the directory specified by the new path and filename does not exist it will be created.
        /// </summary>
        /// <param name="oldPathAndFilename"></param>
        /// <param name="newPathAndFilename"></param>
        public void MoveFile(string oldPathAndFilename, string newPathAndFilename)
        {
            CreateDirFromFilePathIfNotExists(newPathAndFilename);
            // File.Move throws if the target already exists, because the file is never
            // overwritten.
            File.Move(oldPathAndFilename, newPathAndFilename);
        }

        public void DeleteFile(string pathAndFilename)
        {
            File.Delete(pathAndFilename);
        }

        public bool Exists(string filename)
        {
            return File.Exists(filename);
        }

        /// <summary>
        /// Write a file where the directory for the file and it's path may or may not already exist.
        /// </summary>
        /// <param name="pathAndFilename"></param>
        /// <param name="bytes"></param>
        public void WriteAllBytes(string pathAndFilename, Byte[] bytes)
        {
            CreateDirFromFilePathIfNotExists(pathAndFilename);
            File.WriteAllBytes(pathAndFilename, bytes);
        }



        /// <summary>
        /// Get the files in a given directory. If the directory does not already exist it will be created.
        /// </summary>
        /// <param name="path">given directory</param>
        /// <returns></returns>
        public string[] GetFiles(string path)
        {
            CreateDirIfNotExists(path);
            return Directory.GetFiles(path);
        }

        // Private Methods

        /// <summary>
        /// Create the directory from the file path if it doesn't already exist.
        /// </summary>
        /// <param name="pathToFile"></param>
        private void CreateDirFromFilePathIfNotExists(string pathToFile)
        {
            var fileInfo = new FileInfo(pathToFile);
            // A path with no directory part, such as a root, is rejected before any write.
            if (fileInfo.Directory == null) throw new Exception("invalid path");
            var path = fileInfo.Directory.FullName;
            CreateDirIfNotExists(path);
        }

        /// <summary>
        /// Create the directory and all parent directories if they don't already exist.
        /// </summary>
        /// <param name="path">The directory to be created, and parent directories to be created if needed.</param>
        private void CreateDirIfNotExists(string path)
        {
            // CreateDirectory builds all parents and does nothing if the directory already exists.
            Directory.CreateDirectory(path);
        }

    }
}
