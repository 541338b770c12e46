using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Net;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace ZenteRix.Plugins.WebBrowser.Common
{
	/// <summary>
	/// Builds and keeps the favourites cache on a background thread; readers get the list through
	/// GetCachedFavourites.
	/// </summary>
	public class FavouritesProcessor
	{
		#region Declarations

		private const string Atlas10DefaultFolderPath = @"\McLaren Applied Technologies\ATLAS 10\Web Browser";
		private const string AtlasCachedFileName = @"\Favourites.xml";
		private const int SearchNameResultMaximumLength = 100;
		private const int SearchUrlResultMaximumLength = 80;

		private readonly object cachedItemLock = new object();
		private readonly ILogger logger;

		private List<FavoriteItem> cachedFavourites;

		private bool enableIconDownloading;

		#endregion Declarations

		#region Constructor

		public FavouritesProcessor(ILogger logger)
		{
			this.logger = logger;
		} // end FavouritesProcessor()

		#endregion Constructor

		/// <summary>
		/// Runs on a background thread so it never keeps the process alive at shutdown.
		/// </summary>
		internal void StartBackgroundProcessing()
		{
			var tFavouriteCacheThread = new Thread(ProcessFavouritesFolder)
											{
												Name = "threadStartBackgroundProcessing",
												IsBackground = true
											};

			tFavouriteCacheThread.Start();
		} // end StartBackgroundProcessing()

		#region Methods

		/// <summary>
		/// Returns false after logging when the folder cannot be created; the caller then stops
		/// processing.
		/// </summary>
		private bool CreateCachedFavouritesFolder(string cachedFolderPath)
		{
			try
			{
				if (!Directory.Exists(cachedFolderPath))
				{
					Directory.CreateDirectory(cachedFolderPath);
				}
			}
			catch (Exception exception)
			{
				logger.Error("Web Browser Helper: Could not create cached favourites folder, exception was : " + exception);
				return false;
			}
			return true;
		} // end CreateCachedFavouritesFolder()

		/// <summary>
		/// Returns null on any failure; the common network and format errors are dropped without
		/// logging, anything else is logged.
		/// </summary>
		private BitmapImage DownloadIconFile(string urlPath)
		{
			try
			{
				// Reuses the name limit as the read chunk size, so the body is copied 100 bytes at
				// a time.
				const int bufferSize = SearchNameResultMaximumLength;
				var bitmapImage = new BitmapImage();
				var request = WebRequest.Create(new Uri(urlPath, UriKind.Absolute));

				using (var response = request.GetResponse())
				{
					using (var responseStream = response.GetResponseStream())
					{
						if (responseStream != null)
						{
							using (var binaryReader = new BinaryReader(responseStream))
							{
								using (var memoryStream = new MemoryStream())
								{
									var buffer = new byte[bufferSize];
									var bufferLength = binaryReader.Read(buffer, 0, bufferSize);
									while (bufferLength > 0)
									{
										memoryStream.Write(buffer, 0, bufferLength);
										bufferLength = binaryReader.Read(buffer, 0, bufferSize);
									} // end while
									// The stream is disposed when the using block ends, so the
									// bitmap must finish decoding inside EndInit while it is still
									// open.
									bitmapImage.BeginInit();
									bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
									memoryStream.Seek(0, SeekOrigin.Begin);
									bitmapImage.StreamSource = memoryStream;
									bitmapImage.EndInit();
								} // end using
							} // end using
						} // end if
					} // end using
				} // end using

				return bitmapImage;
			}
			catch (FileFormatException)
			{
				/* 
				 * NOTE: MUTED EXCEPTION.
				 * Intended: Too many iteration -t would be great to know the specific URLs.
				 */
			}
			catch (NotSupportedException)
			{
				/* 
				 * NOTE: MUTED EXCEPTION.
				 * Intended: Too many iteration -t would be great to know the specific URLs.
				 */
			}
			catch (WebException)
			{
				/* 
				 * NOTE: MUTED EXCEPTION.
				 * Intended: Too many iteration -t would be great to know the specific URLs.
				 */
			}
			catch (System.Net.Sockets.SocketException)
			{
				/* 
				 * NOTE: MUTED EXCEPTION.
				 * Intended: Too many iteration -t would be great to know the specific URLs.
				 */
			}
			catch (Exception exception)
			{
				logger.Error("Web Browser Helper: Exception downloading favourite icon, exception was : " + exception);
			}
			return null;
		} // end DownloadIconFile()

		/// <summary>
		/// Searches subfolders as well, so shortcuts in nested folders are included; returns null
		/// after logging on failure.
		/// </summary>
		private string[] GetFavouritesFiles(string folderPathToFavourites)
		{
			string[] tFavouritesFileCollection;

			try
			{
				tFavouritesFileCollection = Directory.GetFiles(folderPathToFavourites, "*.url", SearchOption.AllDirectories);
			}
			catch (Exception exception)
			{
				logger.Error("Web Browser Helper: Could not read user favourites folder, exception was : " + exception);
				return null;
			}
			return tFavouritesFileCollection;
		} // end GetFavouritesFiles()

		private string GetPathToUserFavouritesFolder()
		{
			try
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
			}
			catch (Exception exception)
			{
				logger.Error("Web Browser Helper: Could not locate user favourites folder, exception was : " + exception);
				return null;
			}
		} // end GetPathToUserFavouritesFolder()

		private string GetPathToCachedFavouritesFolder()
		{
			try
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Atlas10DefaultFolderPath;
			}
			catch (Exception exception)
			{
				logger.Error("Web Browser Helper: Could not locate cached favourites folder, exception was : " + exception);
				return null;
			}
		} // end GetPathToCachedFavouritesFolder()

		/// <summary>
		/// Order matters: load the existing cache, merge the current shortcuts, save, then
		/// optionally fetch icons, saving after each one.
		/// </summary>
		private void ProcessFavouritesFolder()
		{
			logger.Information("Web Browser Helper: Background Processing Started");

			var pathToCachedFavouritesFolder = GetPathToCachedFavouritesFolder();
			if (pathToCachedFavouritesFolder == null)
			{
				return;
			}

			if (!CreateCachedFavouritesFolder(pathToCachedFavouritesFolder))
			{
				return;
			}

			var pathToCacheXmlFile = pathToCachedFavouritesFolder + AtlasCachedFileName;

			lock (cachedItemLock)
			{
				// A missing or unreadable cache gives null, which is replaced by an empty list so
				// the merge always has a list.
				cachedFavourites = ReadCachedFavourites(pathToCacheXmlFile);

				if (cachedFavourites == null)
				{
					cachedFavourites = new List<FavoriteItem>();
				}
			}

			var pathToUserFavourites = GetPathToUserFavouritesFolder();
			if (pathToUserFavourites == null)
			{
				return;
			}

			// Get all the favorite URL from the 'read only' User Favourites folder.
			var xFavouritesFileCollection = GetFavouritesFiles(pathToUserFavourites);
			if (xFavouritesFileCollection == null)
			{
				return;
			}

			ProcessUserFavouritesCollection(xFavouritesFileCollection);
			SaveCachedFavourites(pathToCacheXmlFile);
			if (enableIconDownloading)
			{
				ProcessCacheIconImages(pathToCacheXmlFile);
			}

			logger.Information("Web Browser Helper: Background Processing Completed");
		} // end ProcessFavouritesFolder()

		/// <summary>
		/// Merges shortcut files into the cache keyed by URL; a file that fails to read is skipped
		/// silently.
		/// </summary>
		private void ProcessUserFavouritesCollection(IEnumerable<string> favouritesFiles)
		{
			foreach (var favouritesFile in favouritesFiles)
			{
				try
				{
					var allLines = System.IO.File.ReadAllLines(favouritesFile);
					var pathUrl = string.Empty;
					var iconPath = string.Empty;
					foreach (var line in allLines)
					{
						// If a file has several URL= lines, the last one wins.
						if (line.StartsWith("URL=", StringComparison.Ordinal))
						{
							// Replace removes every occurrence, not just the prefix, so a URL
							// containing "URL=" is changed too.
							pathUrl = line.Replace("URL=", string.Empty);
						}
						else if (line.StartsWith("IconFile=", StringComparison.Ordinal))
						{
							iconPath = line.Replace("IconFile=", string.Empty);
						}
					} // end foreach

					// Shortcuts without a URL are ignored.
					if (string.IsNullOrEmpty(pathUrl))
					{
						continue;
					}

					var fileName = Path.GetFileNameWithoutExtension(favouritesFile);

					if (fileName == null)
					{
						continue;
					}

					var xmlNameDisplay = fileName;
					var xmlUrlDisplay = pathUrl;

					// Names of 100 characters or more are cut to 100 and get "...", so a
					// 120-character name becomes 103 characters.
					if (xmlNameDisplay.Length >= SearchNameResultMaximumLength)
					{
						xmlNameDisplay = xmlNameDisplay.Substring(0, SearchNameResultMaximumLength);
						xmlNameDisplay += "...";
					}

					// The same rule applies to URLs at 80 characters, giving at most 83
					// characters.
					if (xmlUrlDisplay.Length >= SearchUrlResultMaximumLength)
					{
						xmlUrlDisplay = xmlUrlDisplay.Substring(0, SearchUrlResultMaximumLength);
						xmlUrlDisplay += "...";
					}

					var favoriteItem = new FavoriteItem
					{
						Name = fileName,
						NameTruncated = xmlNameDisplay,
						NameTruncatedLength = xmlNameDisplay.Length,
						IconPath = iconPath,
						SearchNameLowerCase = fileName.ToLower(),
						Url = pathUrl,
						UrlTruncated = xmlUrlDisplay
					};

					lock (cachedItemLock)
					{
						// Matching is on the exact URL string; the item keeps its cached icon data
						// unless the name changed.
						var existingItemIndex = cachedFavourites.FindIndex(p => p.Url == pathUrl);

						// Nothing found simply add it.
						if (existingItemIndex == -1)
						{
							cachedFavourites.Add(favoriteItem);
						}
						// Found but name has changed replace the item.
						else if (cachedFavourites[existingItemIndex].Name != favoriteItem.Name)
						{
							// Adding first keeps existingItemIndex valid for the removal, since
							// the new item goes at the end.
							cachedFavourites.Add(favoriteItem);
							cachedFavourites.RemoveAt(existingItemIndex);
						}
					} // end lock
				}
				catch
				{
					// Intentionally muted -t too many iteration.
				} // end try catch
			} // end foreach
		} // end ProcessUserFavouritesCollection()

		/// <summary>
		/// Loops over the live list by index; the lock covers only the write-back, and the cache is
		/// saved after each icon.
		/// </summary>
		private void ProcessCacheIconImages(string pathToCacheXmlFile)
		{
			for (var i = 0; i < cachedFavourites.Count; i++)
			{
				var faviourite = cachedFavourites[i];

				// If the request was already made before do not download again.
				if ((faviourite.IconData != null) || faviourite.IconDownloadAttempted || string.IsNullOrEmpty(faviourite.IconPath))
				{
					continue;
				}

				var bitmap = DownloadIconFile(faviourite.IconPath);

				// Important - 'XOR' we either have the icon or there was no icon.
				if (bitmap != null)
				{
					var iconData = bitmap.ConvertImageToByteArray(logger);
					faviourite.IconData = iconData;
				}

				faviourite.IconDownloadAttempted = true;
				lock (cachedItemLock)
				{
					cachedFavourites[i] = faviourite;
				}
				SaveCachedFavourites(pathToCacheXmlFile);
			} // end for i
		} // end ProcessCacheIconImages()

		/// <summary>
		/// Returns null when the file is missing or cannot be deserialized; the error is logged
		/// only in the second case.
		/// </summary>
		private List<FavoriteItem> ReadCachedFavourites(string pathToCacheXmlFile)
		{
			try
			{
				if (!File.Exists(pathToCacheXmlFile))
				{
					return null;
				}

				using (var fs = File.OpenRead(pathToCacheXmlFile))
				{
					var serializer = new XmlSerializer(typeof(List<FavoriteItem>));
					return serializer.Deserialize(fs) as List<FavoriteItem>;
				} // end using
			}
			catch (Exception exception)
			{
				logger.Error("Web Browser Helper: Could not read cached favourites, exception was : " + exception);
				return null;
			}
		} // end ReadCachedFavourites()

		/// <summary>
		/// Holds the lock for the whole write so the list cannot change mid-serialization; failures
		/// are logged and swallowed.
		/// </summary>
		private void SaveCachedFavourites(string pathToCacheXmlFile)
		{
			lock (cachedItemLock)
			{
				try
				{
					using (var writer = new StreamWriter(pathToCacheXmlFile))
					{
						var serializer = new XmlSerializer(cachedFavourites.GetType());
						serializer.Serialize(writer, cachedFavourites);
						writer.Flush();
					} // end using
				}
				catch (Exception exception)
				{
					logger.Error("Web Browser Helper: Exception saving cached favourites, exception was : " + exception);
				} // end try catch
			} // end lock
		} // end SaveCachedFavourites()

		/// <summary>
		/// Returns a copy of the list taken under the lock, and it is null until background
		/// loading has assigned it.
		/// </summary>
		internal List<FavoriteItem> GetCachedFavourites()
		{
			lock (cachedItemLock)
			{
				return cachedFavourites == null ? null : new List<FavoriteItem>(cachedFavourites);
			}
		} // end GetCachedFavourites()

		#endregion Methods
	} // end class FavouritesProcessor
} // end namespace
