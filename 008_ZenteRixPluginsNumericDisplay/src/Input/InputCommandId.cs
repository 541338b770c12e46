/*
 * Holds three fixed GUIDs that identify the numeric display's input commands. Each is created once
 * by the static initialiser and then reused as the same key.
 */
using System;

namespace ZenteRix.Plugins.NumericDisplay.Input
{
    /// <summary>
    /// Numeric Display Input Command ID
    /// </summary>
    static class InputCommandId
    {
        public static readonly Guid ShowDisplayProperties = new Guid("4756DF9D-B1C6-499E-92F9-5F723A95D70E");
        public static readonly Guid CopyToClipboard = new Guid("4BE15DA7-8407-447E-A441-5D44FAA66C4E");
        public static readonly Guid SelectAll = new Guid("00B7E4F3-ECC6-412E-9A72-581B5E16497A");
    }

}
