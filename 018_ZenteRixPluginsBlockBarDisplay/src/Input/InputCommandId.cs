/*
 * Declares one fixed Guid, parsed once when the type initializes, as a read-only static field.
 */
using System;
using ZenteRix.Api;

namespace ZenteRix.Plugins.BlockBarDisplay.Input
{
    static class InputCommandId
    {
        public readonly static Guid ShowDisplayProperties = new Guid("BD789BE5-2499-47AB-A058-4ED76976B84F");
    }
}
