/*
 * On start, reads 148 bytes at offset 6953 of the entry assembly's embedded Velocity_128x128.png
 * and completes CacheDataAsync with them, so consumers can await the data without knowing when
 * Start ran. When reading throws, the task still completes, with the buffer as it stands.
 */
using Autofac;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services
{
	public class StartupLogoCache : IStartable, IStartupLogoCache
	{
		private readonly TaskCompletionSource<byte[]> _tcsCacheData;

		public StartupLogoCache()
		{
			_tcsCacheData = new TaskCompletionSource<byte[]>();
		}

		public void Start()
		{
			byte[] buffer = new byte[148];

			try
			{
				using(var reader = GetUnmanagedMemoryStream("Velocity_128x128.png"))
				{
					if (reader == null)
						return;

					reader.Seek(6953, SeekOrigin.Begin);
					// The byte count returned by Read is not checked; the whole 148-byte buffer is
					// used.
					reader.Read(buffer, 0, 148);

					_tcsCacheData.SetResult(buffer);
				}
			}
			catch
			{
				_tcsCacheData.SetResult(buffer);
			}
		}

		public Task<byte[]> CacheDataAsync
		{
			get
			{
				return _tcsCacheData.Task;
			}
		}

		private static UnmanagedMemoryStream GetUnmanagedMemoryStream(string embeddedResourceName)
		{
			var assembly = Assembly.GetEntryAssembly();
			// Matched by case-insensitive suffix; SingleOrDefault throws when several names match,
			// and Start's catch absorbs it.
			var resource = assembly.GetManifestResourceNames().SingleOrDefault(x => x.EndsWith(embeddedResourceName, StringComparison.InvariantCultureIgnoreCase));

			if (resource != null)
				return (UnmanagedMemoryStream) assembly.GetManifestResourceStream(resource);

			// A missing resource throws here, and Start answers with the buffer as allocated.
			throw new ArgumentException("The specified embedded resource could not be found.", "embeddedResourceName");
		}
	}
}
