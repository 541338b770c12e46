/*
 * Polls until the file opens for reading, giving up after the timeout (default 180 seconds), and
 * returns whether it ever succeeded.
 */
using System;
using System.IO;
using System.Threading;
using ZenteRix.Api;

namespace ZenteRix.Plugins.PCUDash.Extensions;

internal static class FileSystemProviderExtensions
{
	public static bool WaitUntilFileIsReadable(this IFileSystemProvider fileSystemProvider, string filePath, int timeoutSeconds = 180)
	{
		return SpinWait.SpinUntil(() => FileIsReadable(fileSystemProvider, filePath), TimeSpan.FromSeconds(timeoutSeconds));
	}

	internal static bool FileIsReadable(IFileSystemProvider fileSystemProvider, string filePath)
	{
		try
		{
			using (fileSystemProvider.OpenRead(filePath))
				return true;
		}
		catch (Exception e)
		{
			// The check matches the exact type, so IOException subclasses such as
			// FileNotFoundException are rethrown instead of retried.
			if (e.GetType() != typeof(IOException)) throw;
			return false;
		}
	}
}
