/*
 * Holds the fixed Guid that identifies the ShowDisplayProperties input command.
 */
using System;

namespace ZenteRix.Plugins.VideoDisplay.Input
{
    internal static class InputCommandId
    {
        public static readonly Guid ShowDisplayProperties = new Guid("A15A4034-BB43-4AA9-A8CB-FE18A14CF632");
    }
}
