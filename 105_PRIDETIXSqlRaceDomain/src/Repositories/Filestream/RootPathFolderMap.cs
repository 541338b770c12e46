using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Common.Adapters;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// One "&lt;guid&gt;.bin" folder under a file stream root path and the sessions known to have
    /// their folder in it.
    /// </summary>
    internal class RootPathFolderMap
    {
        public RootPathFolderMap(IDirectoryInfoAdapter rootPath, Guid pathGuid, bool defaultFolder)
        {
            RootPath = rootPath;
            PathGuid = pathGuid;
            DefaultFolder = defaultFolder;
        }

        /// <summary>The "&lt;guid&gt;.bin" folder; the session folders are its children.</summary>
        public IDirectoryInfoAdapter RootPath { get; }

        public string FullPath => RootPath?.FullName;

        /// <summary>The guid the folder is named after (the session's RootPathGuid).</summary>
        public Guid PathGuid { get; }

        /// <summary>True when the map was built for the local root path.</summary>
        public bool DefaultFolder { get; }

        /// <summary>The sessions found or created in this folder.</summary>
        public ISet<SessionKey> Sessions { get; } = new HashSet<SessionKey>();
    }
}
