/*
 * Wraps file-system and dialog calls behind IFileSystemService. It can reduce a path to a bare
 * file name, check that directories or a file exist, split a delimited path string, and ask the
 * user to pick a folder.
 */
namespace PRIDETIX.SqlRace.Common.Services
{
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

    internal class FileSystemService : IFileSystemService
    {
        public string GetFileNameFromPath(string path)
        {
            var pathArray = path.Split('\\');
            // Takes the text after the last backslash and keeps only what comes before its first
            // dot, so C:\logs\run.1.txt gives run; forward slashes are not treated as separators.
            var fileName = pathArray[pathArray.Length - 1].Split('.').FirstOrDefault();

            return fileName;
        }

        public bool ValidatePath(IEnumerable<string> paths)
        {
            // An empty sequence gives true, since All finds no missing directory.
            return paths.All(Directory.Exists);
        }

        public IEnumerable<string> GetPathsFromPathString(string paths, char[] splitters)
        {
            return new List<string>(paths.Split(splitters));
        }

        public string OpenFolderDialog(string defaultPath)
        {
            var path = string.Empty;

            var folderBrowserDialog = new FolderBrowserDialog { SelectedPath = defaultPath };

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                path = folderBrowserDialog.SelectedPath;
            }

            return path;
        }

        public bool FileExists(string fileName)
        {
            return System.IO.File.Exists(fileName);
        }
    }
}
