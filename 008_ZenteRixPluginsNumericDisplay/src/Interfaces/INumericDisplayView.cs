/*
 * Contract for the view the controllers drive. It extends IDisplay with calls to clear, redraw
 * from keyed display items, apply display properties and longest strings, and toggle update and
 * busy state.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api.Presentation.Displays;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;

namespace ZenteRix.Plugins.NumericDisplay.Interfaces
{
    internal interface INumericDisplayView : IDisplay
    {
        void ClearDisplay();
        void SendDisplayPropertiesToDisplay(DisplayProperties displayProperties);
        void ShouldUpdate(bool value);
        void UpdateIsBusy(bool value);
        void UpdateDisplay(Dictionary<Guid, ParameterDisplayItem> displayItems);
        void UpdateLongestStrings(LargestStrings longestDisplayStrings);
    }
}
