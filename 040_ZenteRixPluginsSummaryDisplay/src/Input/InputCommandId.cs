using System;

namespace ZenteRix.Plugins.SummaryDisplay.Input
{
    /// <summary>
    /// Fixed identifiers of the summary display's key commands; a value must stay constant so the
    /// registered handler keeps matching.
    /// </summary>
    internal static class InputCommandId
    {
        public static readonly Guid ShowDisplayProperties = new Guid("41175B12-E9B1-47C9-A394-02A3BD784DC7");
    }
}
