/*
 * Stores objects as JSON text files in a "FastSupport" folder under PCLStorage local storage.
 * SaveObjectToFileAsync creates that folder when needed and overwrites the file. The two read
 * methods open the same folder and file and deserialize with the same settings, so type names
 * written on save are used on read.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Common.Contracts;
using Newtonsoft.Json;
using PCLStorage;

namespace Renravan.FastSupport.Apps.Common.Service
{
    public class FileSystemServiceJson : IFileSystemService
    {
        #region private fields

        private const string DefaultFolderName = "FastSupport";

        /// <summary>
        /// TypeNameHandling.Objects writes a $type entry for each object, so a value saved through
        /// a base or interface type comes back as its concrete type; reads and writes must share
        /// these settings for that to work.
        /// </summary>
        readonly JsonSerializerSettings _JsonSerializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects
        };

        #endregion

        #region IFileSystemService implementation

        public async Task<T> ReadObjectFromFileAsync<T>(string fileName)
        {
            try
            {
                IFolder folder = await FileSystem.Current.LocalStorage.GetFolderAsync(DefaultFolderName);
                IFile file = await folder.GetFileAsync(fileName);
                string text = await file.ReadAllTextAsync().ConfigureAwait(false);
                return JsonConvert.DeserializeObject<T>(text, _JsonSerializerSettings);
            }
            catch (Exception ex) when (ex is PCLStorage.Exceptions.DirectoryNotFoundException || ex is FileNotFoundException)
            {
                // A missing folder or a missing file gives default(T), which is null for reference
                // types. Any other failure, such as malformed JSON, propagates to the caller.
                return default(T);
            }
        }

        public T ReadObjectFromFile<T>(string fileName)
        {
            try
            {
                // Blocking form of ReadObjectFromFileAsync: each GetResult waits for the step
                // before it, in the same folder, file, text order.
                var folder = FileSystem.Current.LocalStorage.GetFolderAsync(DefaultFolderName).GetAwaiter();
                var file = folder.GetResult().GetFileAsync(fileName).GetAwaiter();
                var text = file.GetResult().ReadAllTextAsync().ConfigureAwait(false).GetAwaiter();
                return JsonConvert.DeserializeObject<T>(text.GetResult(), _JsonSerializerSettings);
            }
            catch (Exception ex) when (ex is PCLStorage.Exceptions.DirectoryNotFoundException || ex is FileNotFoundException)
            {
                return default(T);
            }
        }

        public async Task SaveObjectToFileAsync(string fileName, object content)
        {
            try
            {
                // OpenIfExists creates the folder on the first save and reuses it after that.
                // ReplaceExisting discards earlier content, so the file holds only the latest
                // object.
                var folder = await FileSystem.Current.LocalStorage.CreateFolderAsync(DefaultFolderName, CreationCollisionOption.OpenIfExists);
                IFile file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting).ConfigureAwait(false);
                string text = JsonConvert.SerializeObject(content, Formatting.Indented, _JsonSerializerSettings);
                await file.WriteAllTextAsync(text);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
