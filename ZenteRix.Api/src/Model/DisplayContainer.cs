using System.Collections.Generic;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// An item of the workbook that holds displays (a page, or a display that floats others) and has a docking layout.
    /// </summary>
    public abstract class DisplayContainer : ModelBase
    {
        public string Identity { get; set; }

        public string SerializedLayout { get; set; }

        public List<Display> Displays { get; set; } = new List<Display>();

        /// <summary>
        /// Whether the display is the selected (active) one.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
