// Stand-in for the PCLStorage library: the members the program calls, over System.IO.
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
	public enum CreationCollisionOption
	{
		ReplaceExisting,
		OpenIfExists
	}

	public enum ExistenceCheckResult
	{
		NotFound,
		FileExists,
		FolderExists
	}

	public enum FileAccess
	{
		Read,
		ReadAndWrite
	}

	public interface IFileSystem
	{
		Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));
		Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken));
	}

	public interface IFolder
	{
		string Path { get; }
		Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken));
		Task<IFolder> GetFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken));
		Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken));
		Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken));
		Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default(CancellationToken));
	}

	public interface IFile
	{
		string Path { get; }
		Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken));
		Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));
	}

	public static class FileSystem
	{
		public static IFileSystem Current { get; } = new DesktopFileSystem();
	}

	public class DesktopFileSystem : IFileSystem
	{
		/// <summary>Null when no folder exists at the path.</summary>
		public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.FromResult<IFolder>(Directory.Exists(path) ? new FileSystemFolder(path, true) : null);
		}

		/// <summary>Null when no file exists at the path.</summary>
		public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default(CancellationToken))
		{
			return Task.FromResult<IFile>(File.Exists(path) ? new FileSystemFile(path) : null);
		}
	}

	public class FileSystemFolder : IFolder
	{
		public FileSystemFolder(string path, bool canDelete)
		{
			Path = path;
		}

		public string Path { get; }

		public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = System.IO.Path.Combine(Path, desiredName);
			Directory.CreateDirectory(path);
			return Task.FromResult<IFolder>(new FileSystemFolder(path, true));
		}

		/// <summary>Null when the folder does not exist.</summary>
		public Task<IFolder> GetFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = System.IO.Path.Combine(Path, name);
			return Task.FromResult<IFolder>(Directory.Exists(path) ? new FileSystemFolder(path, true) : null);
		}

		public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = System.IO.Path.Combine(Path, desiredName);
			using (new FileStream(path, option == CreationCollisionOption.ReplaceExisting ? FileMode.Create : FileMode.OpenOrCreate))
			{
			}
			return Task.FromResult<IFile>(new FileSystemFile(path));
		}

		/// <summary>Throws FileNotFoundException when the file does not exist.</summary>
		public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = System.IO.Path.Combine(Path, name);
			if (!File.Exists(path))
				throw new FileNotFoundException("File does not exist: " + path, path);
			return Task.FromResult<IFile>(new FileSystemFile(path));
		}

		public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
		{
			string path = System.IO.Path.Combine(Path, name);
			return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
				: Directory.Exists(path) ? ExistenceCheckResult.FolderExists
				: ExistenceCheckResult.NotFound);
		}
	}

	public class FileSystemFile : IFile
	{
		public FileSystemFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default(CancellationToken))
		{
			Stream stream = fileAccess == FileAccess.Read
				? new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read)
				: new FileStream(Path, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.None);
			return Task.FromResult(stream);
		}

		public Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			File.Delete(Path);
			return Task.CompletedTask;
		}
	}

	// Like the library, the file helpers continue off the caller's context, so a UI thread may block on them.
	public static class FileExtensions
	{
		public static async Task<string> ReadAllTextAsync(this IFile file)
		{
			using (var reader = new StreamReader(await file.OpenAsync(FileAccess.Read).ConfigureAwait(false)))
			{
				return await reader.ReadToEndAsync().ConfigureAwait(false);
			}
		}

		public static async Task WriteAllTextAsync(this IFile file, string contents)
		{
			using (Stream stream = await file.OpenAsync(FileAccess.ReadAndWrite).ConfigureAwait(false))
			{
				stream.SetLength(0);
				using (var writer = new StreamWriter(stream))
				{
					await writer.WriteAsync(contents).ConfigureAwait(false);
				}
			}
		}
	}
}
