/*
 * Supplies the rebuild interval, the index file location and the folders to scan. The folders are
 * gathered from every user hive under HKEY_USERS. For each hive, LookupPaths reads three
 * preference values, splits them on semicolons, canonicalizes each entry and merges the results in
 * a set, so a folder named by several users appears once. Entries that cannot become a full path
 * are dropped rather than failing the lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Indexing.Components;
using SELNEVO.Indexing.Components.Serialization;
using System.IO;
using SELNEVO.Indexing;
using Microsoft.Win32;

namespace SELNEVO.Atlas.Indexing
{
    public static class AtlasIndexConfiguration
    {
        private const String ATLAS_REG_PREF_KEY = @"Software\Dorrotor Electronic Systems\ATLAS\9.0\Preferences";
        private const String SM7_BASE_NAME = "SystemMonitor7BaseFolder";
        private const String ATLAS_CONFIG_NAME = "ConfigFolder";
        private const String ATLAS_CUSTOM_PGV_NAME = "CustomPGVFolder";
        private const String PATH_SEPARATOR = ";";

        private const String INDEX_REG_PREF_KEY = @"Software\Dorrotor Applied Technologies\ATLAS Indexing Service\Preferences";
        private const String INDEX_REBUILD_NAME = "RebuildInterval";
        
        /// <summary>
        /// This is 86,400,000 ms, one day, well below Int32.MaxValue.
        /// </summary>
        private const Int32 INDEX_REBUILD_INTERVAL_DEFAULT_MS = 24 * 60 * 60 * 1000;

        public static Int32 RebuildIntervalInMilliseconds
        {
            get {
                // Null is passed as the default, so a missing key and a missing value both yield
                // null, and either case falls back to one day.
                return (Int32)(Registry.GetValue(
                    Registry.CurrentUser.Name + @"\" + INDEX_REG_PREF_KEY,
                    INDEX_REBUILD_NAME,
                    null) ??
                    INDEX_REBUILD_INTERVAL_DEFAULT_MS);
            }
        }

        public static String FilePath
        {
            get { return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"DorroTor Applied Technologies",
                @"ATLAS Indexing",
                @"Indexes",
                @"atlas",
                @"atlas.index"); }
        }

        public static String[] LookupPaths
        {
            get
            {
                var union = new HashSet<String>();
                // Each subkey of HKEY_USERS is treated as a user root. A hive without the
                // preference key contributes no paths, because each value read then returns null.
                string[] userAtlasLocalSettings = Registry.Users.GetSubKeyNames();
                foreach (String user in userAtlasLocalSettings)
                {
                    string userRootKey = Registry.Users.Name + @"\" + user;
                    string[] userLocalPgvAndConfigPaths = GetLookupPathsForUser(userRootKey);
                    String[] canonicalPaths = GetCanonicalPaths(userLocalPgvAndConfigPaths);
                    foreach (String path in canonicalPaths)
                    {
                        union.Add(path);
                    }
                }

                // The output order follows the set's enumeration and carries no meaning.
                String[] combinedResult = new String[union.Count];
                union.CopyTo(combinedResult);
                return combinedResult;
            }
        }

        private static String[] GetLookupPathsForUser(string userRootKey)
        {
            string prefKey = userRootKey + @"\" + ATLAS_REG_PREF_KEY;
            String baseFolder = (String)Registry.GetValue(prefKey, SM7_BASE_NAME, null);
            String configFolder = (String)Registry.GetValue(prefKey, ATLAS_CONFIG_NAME, null);
            String pgvFolder = (String)Registry.GetValue(prefKey, ATLAS_CUSTOM_PGV_NAME, null);
            // String.Join turns null values into empty segments, which RemoveEmptyEntries drops,
            // and a single value may hold several paths. For example, base C:\A, a missing config
            // value and PGV D:\B;D:\C join to C:\A;;D:\B;D:\C, which splits into three paths.
            String[] paths = String.Join(PATH_SEPARATOR, baseFolder, configFolder, pgvFolder)
                .Split(new[] { PATH_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            return paths;
        }

        private static String[] GetCanonicalPaths(String[] paths)
        {
            var canonical = new List<String>();
            foreach (String path in paths)
            {
                String canonicalPath = GetCanonicalPath(path);
                if (canonicalPath != null)
                {
                    canonical.Add(canonicalPath);
                }
            }
            return canonical.ToArray();
        }

        private static String GetCanonicalPath(String path)
        {
            try
            {
                // Relative entries resolve against the current directory. Trimming the trailing
                // backslash and lowercasing turns both C:\Data\Cfg\ and c:\data\cfg into
                // c:\data\cfg, which the set in LookupPaths then merges.
                return Path.GetFullPath(path).TrimEnd(new[] { '\\' }).ToLowerInvariant();
            }
            catch (ArgumentException) { return null; }
            catch (NotSupportedException) { return null; }
            catch (PathTooLongException) { return null;  }
            catch (System.Security.SecurityException) { return null; }
        }
    }
}
