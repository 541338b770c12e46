/*
 * Holds the fixed identifier of the command that shows the display properties.
 */
using System;

namespace ZenteRix.Plugins.BarDisplay.Input
{
    internal static class InputCommandId
    {
        public static readonly Guid ShowDisplayProperties = new Guid("74571919-5DA9-4B27-A706-68361AA1D1E5");
    }
}
