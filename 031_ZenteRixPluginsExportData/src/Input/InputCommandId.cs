/*
 * Holds the fixed GUID stored under the name OpenExportManager.
 */
using System;

namespace ZenteRix.Plugins.ExportData.Input
{
    internal static class InputCommandId
    {
        public static readonly Guid OpenExportManager = new Guid("471E5366-702C-46A5-AF60-FBC2CC148E88");
    }
}
