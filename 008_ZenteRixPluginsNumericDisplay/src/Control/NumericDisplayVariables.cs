/*
 * Holds the numeric display's shared state: a list of parameter display items and a
 * Guid-to-Rectangle lookup. Both start empty, so readers only meet null if a setter assigns it.
 */
using System.Collections.Generic;
using System.Drawing;
using ZenteRix.Plugins.NumericDisplay.Models;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;

namespace ZenteRix.Plugins.NumericDisplay.Control
{
    public class NumericDisplayVariables : INumericDisplayVariables
    {
        /// <summary>
        /// Keyed by Guid, so each key holds at most one Rectangle.
        /// </summary>
        public Dictionary<System.Guid, Rectangle> DisplayItemLocationRectangles { get; set; }
        public List<ParameterDisplayItem> DisplayItems { get; set; }

        public NumericDisplayVariables()
        {
            this.DisplayItemLocationRectangles = new Dictionary<System.Guid, Rectangle>();
            this.DisplayItems = new List<ParameterDisplayItem>();
        }
    }
}
