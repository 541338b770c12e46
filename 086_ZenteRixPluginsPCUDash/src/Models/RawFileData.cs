using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZenteRix.Plugins.PCUDash.Models;

/// <summary>
/// Stores a collection of paths to raw data file(s).
/// </summary>
public sealed class RawFileData
{
	/// <summary>
	/// Shared mutable instance: AddPath or RemovePath on it changes the "Auto" entry for every
	/// user. Its only path is the empty string, which UpdateNames shows as "Auto".
	/// </summary>
	public static RawFileData Auto = new(string.Empty, string.Empty);
	/// <summary>
	/// Paths differing only in case count as one, so AddPath returns false for them and the names
	/// are not rebuilt.
	/// </summary>
	private readonly HashSet<string> filePaths = new(StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// Initialises a new instance of the <see cref="RawFileData"/> class.
	/// </summary>
	public RawFileData(string path, string md5)
	{
		AddPath(path);
		MD5 = md5;
	}

	/// <summary>
	/// Gets the display name.
	/// </summary>
	public string DisplayName
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets a collection containing all the filenames.
	/// </summary>
	public IReadOnlyCollection<string> FileNames => filePaths;

	/// <summary>
	/// Gets the full name.
	/// </summary>
	public string FullName
	{
		get;
		private set;
	}

	/// <summary>
	/// Gets the MD5 string.
	/// </summary>
	public string MD5
	{
		get;
		private set;
	}

	/// <summary>
	/// Adds the path to the raw file to be stored.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>True if the path was added.</returns>
	public bool AddPath(string path)
	{
		// Names are rebuilt only when the set actually changed.
		return Update(path, filePaths.Add);
	}

	/// <summary>
	/// Returns a list of file names whose name matches the supplied name.
	/// </summary>
	/// <param name="fileName">Name of the file.</param>
	/// <returns>The list of stored paths that match.</returns>
	public IList<string> ContainedFileNames(string fileName)
	{
		return Filter(fileName, Path.GetFileNameWithoutExtension);
	}

	/// <summary>
	/// Returns a list of paths whose folder matches the folder of the supplied name.
	/// </summary>
	/// <param name="folderName">Name of the folder.</param>
	/// <returns>The list of stored paths that match.</returns>
	public IList<string> ContainedFolderNames(string folderName)
	{
		return Filter(folderName, Path.GetDirectoryName);
	}

	/// <summary>
	/// Removes the path from the collection.
	/// </summary>
	/// <param name="path">The path.</param>
	/// <returns>True if the path was removed.</returns>
	public bool RemovePath(string path)
	{
		return Update(path, filePaths.Remove);
	}

	/// <summary>
	/// Both sides go through the same projection, so comparing a file name matches stored paths in
	/// any folder with any extension.
	/// </summary>
	private IList<string> Filter(string path, Func<string, string> generateCompareString)
	{
		var toCompare = generateCompareString(path);
		return filePaths.Where(p => string.Equals(generateCompareString(p), toCompare, StringComparison.OrdinalIgnoreCase)).ToList();
	}

	private bool Update(string path, Func<string, bool> action)
	{
		var result = action(path);
		if (result) UpdateNames();
		return result;
	}

	private void UpdateNames()
	{
		// A set holding only the empty path is the Auto entry. Two paths, one empty, take the
		// general branch instead.
		if (FileNames.Count == 1 && FileNames.Contains(string.Empty))
		{
			DisplayName = "Auto";
			FullName = string.Empty;
			return;
		}

		var collection = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		var collectionMD5 = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		foreach (var path in filePaths)
		{
			var fileName = Path.GetFileNameWithoutExtension(path);
			// Any 32-hex-digit run anywhere in the name counts as an MD5 name, e.g. "run_"
			// followed by 32 hex digits.
			if (Regex.Match(fileName, @"[0-9a-fA-F]{32}", RegexOptions.IgnoreCase).Success)
			{
				collectionMD5.Add(fileName);
				continue;
			}
			collection.Add(fileName);
		}

		// Plain names win. For {"lap1", <md5>} this gives "lap1 (<md5>)"; with only MD5 names it
		// is the first one; with neither it is empty. HashSet order decides which is first.
		DisplayName = !collection.Any() ? collectionMD5.FirstOrDefault() ?? string.Empty : $"{collection.First()}{collectionMD5.Select(md5Name => $" ({md5Name})").FirstOrDefault() ?? string.Empty}";
		// There is no space before the parenthesis, e.g. "a, b(<md5>)".
		FullName = string.Join(", ", collection) + (collectionMD5.Any() ? $"({string.Join(", ", collectionMD5)})" : string.Empty);
	}
}
