using System;
using System.IO;
using PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS;

namespace PRIDETIX.OCS.Settings.Example
{
    /// <summary>
    /// Keeps both settings files in the current folder, under the names the manager gives them
    /// (&lt;user&gt;.&lt;app&gt;.settings and &lt;app&gt;.settings), instead of the installed
    /// application folders.
    /// </summary>
    internal sealed class FolderManager : Manager
    {
        public FolderManager(ApplicationIdentifier applicationIdentifier) : base(applicationIdentifier)
        {
        }

        protected override string GetFilePath(SettingSource settingSource)
        {
            string fileName = $"{ApplicationIdentifier}.settings";
            return Path.Combine(Directory.GetCurrentDirectory(), settingSource == SettingSource.Local ? $"{Environment.UserName}.{fileName}" : fileName);
        }
    }
}
