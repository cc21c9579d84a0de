// Stand-in for PCLStorage (no registry serves it): folders and files of the app's local storage,
// the personal folder of the app, over System.IO.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Maps the storage interfaces onto System.IO paths under the personal folder, and every task
    /// is already complete when returned.
    /// </summary>
    public enum CreationCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting,
        FailIfExists,
        OpenIfExists,
    }

    public interface IFile
    {
        string Path { get; }
        Task WriteAllTextAsync(string contents);
    }

    public interface IFolder
    {
        string Path { get; }
        Task<IFolder> GetFolderAsync(string name);
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new LocalFileSystem();

        private class LocalFileSystem : IFileSystem
        {
            public IFolder LocalStorage => new LocalFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        }
    }

    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file) => Task.FromResult(File.ReadAllText(file.Path));
    }

    internal class LocalFile : IFile
    {
        public LocalFile(string path) => Path = path;

        public string Path { get; }

        public Task WriteAllTextAsync(string contents)
        {
            File.WriteAllText(Path, contents);
            return Task.CompletedTask;
        }
    }

    internal class LocalFolder : IFolder
    {
        public LocalFolder(string path) => Path = path;

        public string Path { get; }

        public Task<IFolder> GetFolderAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!Directory.Exists(path))
                throw new Exceptions.DirectoryNotFoundException("Directory does not exist: " + path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            // The collision option is ignored here, so an existing folder is opened and never
            // refused or renamed, unlike PCLStorage.
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new Exceptions.FileNotFoundException("File does not exist: " + path);
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            if (File.Exists(path) && option == CreationCollisionOption.FailIfExists)
                throw new IOException("File already exists: " + path);
            // GenerateUniqueName reuses an existing file here, where PCLStorage would pick a new
            // numbered name.
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path))
                File.WriteAllText(path, string.Empty);
            return Task.FromResult<IFile>(new LocalFile(path));
        }
    }
}

namespace PCLStorage.Exceptions
{
    public class DirectoryNotFoundException : System.IO.DirectoryNotFoundException
    {
        public DirectoryNotFoundException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : System.IO.FileNotFoundException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}
