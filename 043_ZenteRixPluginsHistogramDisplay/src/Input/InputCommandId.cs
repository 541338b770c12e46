/*
 * Holds three fixed GUID values, one for each input command about the x-axis mapping instance, so
 * that each command can be referred to by a stable identifier.
 */
using System;

namespace ZenteRix.Plugins.HistogramDisplay.Input {
    internal static class InputCommandId {
        public static readonly Guid CycleXAxisMappingInstance = new Guid("41B121A0-3C66-4DFE-B9BB-22E97E67FFE7");
        public static readonly Guid SetXAxisMappingInstanceAllDisplays = new Guid("6F3DA358-0667-4167-BFFE-D35C6FC28611");
        public static readonly Guid SetXAxisMappingInstancePageDisplays = new Guid("8E29E179-16C7-4CDE-B0A0-79EECE2EA40D");
    }
}
