/*
 * Declares saving any object to a named file and reading it back as T, either async or blocking.
 */
using System.Threading.Tasks;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
	public interface IFileSystemService
	{
		Task SaveObjectToFileAsync(string fileName, object content);
		Task<T> ReadObjectFromFileAsync<T>(string fileName);
		T ReadObjectFromFile<T>(string fileName);
	}
}
