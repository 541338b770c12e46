/*
 * Declares cleanup of a cache folder and a way to mark individual files, by name, as used.
 */
using System.Collections.Concurrent;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation
{
    internal interface IDotNetAssemblyCacheFolderCleaner
    {
        void CleanUp();
        void MarkAsUsed(string filename);
    }
}
