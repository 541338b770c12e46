/*
 * Declares export of a session by key from an input path into an output directory. An optional
 * callback reports progress as int values.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Interfaces
{
    public interface ISs2SessionExporter
    {
        void Export(string sessionKey, string ssn2InputPath, string ssn2OutputDirectory);
        void Export(string sessionKey, string ssn2InputPath, string ssn2OutputDirectory, Action<int> progressCallback);
    }
}
