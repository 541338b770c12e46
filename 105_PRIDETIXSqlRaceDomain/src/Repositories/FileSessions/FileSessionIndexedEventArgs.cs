/*
 * Carries the FileSessionSummary of a file session to event handlers.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Repositories.FileSessions
{
    public class FileSessionIndexedEventArgs : EventArgs
    {
        public FileSessionSummary FileSession { get; set; }
    }
}
