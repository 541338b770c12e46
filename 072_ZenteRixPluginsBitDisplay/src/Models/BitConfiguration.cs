/*
 * Holds the settings of one bit: an active flag, a caption, a brush and a label for each of its
 * two states, and a navigation page id. The single-argument constructor fills in defaults, so new
 * BitConfiguration(5) is active, has the caption "Bit 5", is red when off and green when on, and
 * has empty labels and Guid.Empty.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace ZenteRix.Plugins.BitDisplay.Models
{
    public class BitConfiguration
    {
        public BitConfiguration(int bitNumber) : this(bitNumber, true, string.Format("Bit {0}", bitNumber),
             DefaultOffColour, DefaultOnColour,
            string.Empty, string.Empty, Guid.Empty)
        {
        }

        public BitConfiguration(int bitNumber, bool active, string caption, SolidColorBrush colourOff, SolidColorBrush colourOn,
            string labelOff, string labelOn, Guid navigationPageId)
        {
            BitNumber = bitNumber;
            Active = active;
            Caption = caption;
            ColourOff = colourOff;
            ColourOn = colourOn;
            // Both labels are trimmed, so they must not be null.
            LabelOff = labelOff.Trim();
            LabelOn = labelOn.Trim();
            NavigationPageId = navigationPageId;
        }

        public int BitNumber { get; set; }

        public bool Active { get; set; }

        public string Caption { get; set; }

        public SolidColorBrush ColourOff { get; set; }

        public SolidColorBrush ColourOn { get; set; }

        public string LabelOff { get; set; }

        public string LabelOn { get; set; }

        public Guid NavigationPageId { get; set; }

        /// <summary>
        /// Uses the red brush from Constants.BitDisplaySolidBrushes when one exists; otherwise it
        /// builds a new red brush. The on colour is chosen the same way with green.
        /// </summary>
        private static readonly SolidColorBrush DefaultOffColour
            = Constants.BitDisplaySolidBrushes
                    .FirstOrDefault(b => b.Color == Colors.Red)
                ?? Colors.Red.ToSolidColorBrush(true);

        private static readonly SolidColorBrush DefaultOnColour
            = Constants.BitDisplaySolidBrushes
                    .FirstOrDefault(b => b.Color == Colors.Green)
                ?? Colors.Green.ToSolidColorBrush(true);
    }
}
