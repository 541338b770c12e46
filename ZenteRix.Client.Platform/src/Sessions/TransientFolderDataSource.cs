using System;
using System.IO;
using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The session files of a folder the user browses to, read as an indexed folder's (associates included) but not kept
    /// in the settings.
    /// </summary>
    public sealed class TransientFolderDataSource : FolderDataSource, ITransientFolderDataSource
    {
        public TransientFolderDataSource(string folderPath)
            : base(folderPath, null, true)
        {
        }

        public override Type Type => typeof(ITransientFolderDataSource);

        public int? GetNumberOfFiles()
        {
            return Directory.Exists(FolderPath) ? FindSessionFiles().Count : null;
        }
    }
}
