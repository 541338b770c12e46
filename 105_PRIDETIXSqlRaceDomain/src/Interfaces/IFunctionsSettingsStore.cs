/*
 * Declares read-only settings: a list of function folders, plus a constants file path and a
 * constants folder.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Interfaces
{
    public interface IFunctionsSettingsStore
    {
        IReadOnlyList<string> FunctionsFolder { get; }
        string ConstantsFilePath { get; }
        string ConstantsFolder { get; }
    }
}
