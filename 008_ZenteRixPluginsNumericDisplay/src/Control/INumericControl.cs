/*
 * Declares what a numeric display control must offer. It can clear itself and redraw from display
 * items keyed by Guid. It can apply display properties and longest strings. It can save its
 * contents to an image file, with a logger and signal bus passed in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using static ZenteRix.Plugins.NumericDisplay.Models.DisplayOptions;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;
using Button = System.Windows.Controls.Button;
using Color = System.Drawing.Color;
using Control = System.Windows.Controls.Control;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ZenteRix.Plugins.NumericDisplay.Control
{
    public interface INumericControl
    {
        void CaptureDisplayToImage(ILogger logger, ISignalBus signalBus, string filePath);
        void ClearDisplay();
        void UpdateDisplay(Dictionary<Guid, ParameterDisplayItem> newDisplayItems);
        void UpdateDisplayProperties(DisplayProperties newDisplayProperties);
        void UpdateLongestStrings(LargestStrings newLongestDisplayStrings);
    }
}
