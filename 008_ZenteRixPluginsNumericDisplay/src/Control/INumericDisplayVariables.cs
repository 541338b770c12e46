/*
 * Exposes the display items as a list, plus a rectangle for each item keyed by Guid, with both
 * settable by callers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;

namespace ZenteRix.Plugins.NumericDisplay.Control
{
    public interface INumericDisplayVariables
    {
        Dictionary<Guid, Rectangle> DisplayItemLocationRectangles { get; set; }
        List<ParameterDisplayItem>  DisplayItems                  { get; set; }
    }
}
