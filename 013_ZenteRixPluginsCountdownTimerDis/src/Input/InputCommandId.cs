using System;

namespace ZenteRix.Plugins.CountdownTimerDisplay.Input
{
    internal static class InputCommandId
    {
        /// <summary>
        /// Fixed identifier the hotkey registration uses to find the show-properties command;
        /// changing it breaks that binding.
        /// </summary>
        public static readonly Guid ShowDisplayProperties = new Guid("D707D9E5-11D2-49B0-81BF-2DA725F935F3");
    }
}
