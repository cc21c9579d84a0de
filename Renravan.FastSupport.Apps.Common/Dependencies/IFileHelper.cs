/*
 * Contract for the app's local file storage: building paths under a base folder, and reading,
 * writing, moving, listing and deleting files.
 */
namespace Renravan.FastSupport.Apps.Common.Dependencies
{
    public interface IFileHelper
    {
        string GetLocalBaseDirectory();
        string GetLocalFilePath(string filename);
        byte[] GetByteArrayFromPath(string pathToFile);
        void MoveFile(string oldPathAndFilename, string newPathAndFilename);
        bool Exists(string filename);
        void WriteAllBytes(string pathAndFilename, byte[] bytes);
        string[] GetFiles(string path);
        void DeleteFile(string pathAndFilename);
    }
}
