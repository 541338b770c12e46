using System;

namespace ZenteRix.Plugins.BingMapDisplay.Input
{
    /// <summary>
    /// Lists the registered names of the standard RPE application input commands that are provided to the application.
    /// </summary>
    internal static class InputCommandId
    {
        /// <summary>
        /// Launch the Display Properties form.
        /// </summary>
        public static readonly Guid ShowDisplayProperties = new Guid("B2E92155-8B83-442E-A4FA-704355EB4DED");
    }
}
