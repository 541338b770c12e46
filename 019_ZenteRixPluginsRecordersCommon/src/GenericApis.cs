/*
 * General helpers: a bit-mask builder, and a search for the folder that holds a named file among
 * listed folders and their subfolders.
 */
using System.IO;
using System.Linq;


namespace ZenteRix.Plugins.Recorders.Common
{
    public static class GenericApis
    {
        /// <summary>
        /// Builds numBits ones in a long so that 32 bits does not overflow, then shifts them up:
        /// numBits 4 and startBit 8 give 0xF &lt;&lt; 8 = 0xF00. The final cast keeps only the low
        /// 32 bits, so ones shifted past bit 31 are lost.
        /// </summary>
        public static uint CalculateMask(uint numBits, uint startBit)
        {
            long result = (1L << (int)numBits) - 1L;
            if (startBit > 0)
            {
                result <<= (int)startBit;
            }
            return (uint)result;
        }

        private static readonly char[] FolderSeparator = new char[] { ',', ';' };

        /// <summary>
        /// Splits the list on ',' or ';', drops empty and missing folders, and checks each folder
        /// in order, first directly and then depth-first through its subfolders. It returns the
        /// folder containing the file, not the file's path, or an empty string when nothing
        /// matches.
        /// </summary>
        public static string SearchFileInFolders(string topFolderPath, string configIdentifier)
        {
            string fileFoundInFolder = string.Empty;
            string[] folders = topFolderPath.Split(FolderSeparator).Where((folder) => !string.IsNullOrEmpty(folder) && Directory.Exists(folder)).ToArray();
            foreach (string folder in folders)
            {
                if (SearchFileInFolder(configIdentifier, folder, out fileFoundInFolder))
                {
                    return fileFoundInFolder;
                }

                bool isFileFound = false;
                SearchFileInSubFolders(folder, configIdentifier, ref fileFoundInFolder, ref isFileFound);

                if (isFileFound)
                    return fileFoundInFolder;
            }
            return fileFoundInFolder;
        }

        private static bool SearchFileInFolder(string configIdentifier, string eachFolder, out string fileFoundInFolder)
        {
            string configPath = string.Format("{0}\\{1}", eachFolder, configIdentifier);
            if (File.Exists(configPath))
            {
                fileFoundInFolder = eachFolder;
                return true;
            }

            fileFoundInFolder = string.Empty;
            return false;
        }
        /// <summary>
        /// Searches depth-first in GetDirectories order; both the loop and the recursion stop as
        /// soon as isFileFound is set.
        /// </summary>
        private static void SearchFileInSubFolders(string topFolderPath, string configIdentifier, ref string fileFoundInFolder, ref bool isFileFound)
        {
            string[] folders = Directory.GetDirectories(topFolderPath);
            for (int folderIndex = 0; folderIndex < folders.Length && !isFileFound; folderIndex++)
            {
                string eachFolder = folders[folderIndex];
                if (string.IsNullOrEmpty(fileFoundInFolder))
                {
                    isFileFound = SearchFileInFolder(configIdentifier, eachFolder, out fileFoundInFolder);
                    if (!isFileFound)
                    {
                        SearchFileInSubFolders(eachFolder, configIdentifier, ref fileFoundInFolder, ref isFileFound);
                    }
                }
            }
        }
    }
}
