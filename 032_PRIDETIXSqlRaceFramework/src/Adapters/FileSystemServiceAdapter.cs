/*
 * Exports the file system service registered with the service locator to MEF, resolving it on
 * every read.
 */
using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Common.Services;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    class FileSystemServiceAdapter
    {
        [Export]
        public IFileSystemService FileSystemService
        {
            get { return ServiceLocator.GetInstance<IFileSystemService>(); }
        }
    }
}
