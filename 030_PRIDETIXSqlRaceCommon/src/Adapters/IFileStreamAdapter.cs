/*
 * Contract for creating a file as a concrete FileStream rather than a Stream, deleting a file, and
 * checking whether a path can be both read and written.
 */
using System.IO;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    internal interface IFileStreamAdapter
    {
        FileStream Create(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare);
        void Delete(string path);
        bool CanReadAndWrite(string path);
    }
}
