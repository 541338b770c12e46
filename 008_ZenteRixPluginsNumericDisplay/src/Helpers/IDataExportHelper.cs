/*
 * Contract for writing a snapshot of the given display items, labelled with a display name, to a
 * file.
 */
using System;
using System.Collections.Generic;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;

namespace ZenteRix.Plugins.NumericDisplay.Helpers
{
    internal interface IDataExportHelper
    {
        void GenerateSnapshotToFile(string displayName, Dictionary<Guid, ParameterDisplayItem> displayItems);
    }
}
