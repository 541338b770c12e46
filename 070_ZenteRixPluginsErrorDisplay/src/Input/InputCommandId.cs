/*
 * Holds the fixed Guid that identifies the show display properties command.
 */
using System;

namespace ZenteRix.Plugins.ErrorDisplay.Input
{
    static class InputCommandId
    {
        public static readonly Guid ShowDisplayProperties = new Guid("7359E3D9-F1A0-40B1-A832-130B8C05A5E8");
    }
}
