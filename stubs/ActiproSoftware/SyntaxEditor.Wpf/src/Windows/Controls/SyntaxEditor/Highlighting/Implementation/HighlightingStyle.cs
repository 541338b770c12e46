// Stand-in for Actipro's SyntaxEditor: a highlighting style (foreground, background, bold, italic).
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation
{
    public class HighlightingStyle : IHighlightingStyle
    {
        public HighlightingStyle()
        {
        }

        public HighlightingStyle(Brush foreground, Brush background, bool? bold, bool? italic)
        {
            Foreground = foreground;
            Background = background;
            Bold = bold;
            Italic = italic;
        }

        public Brush Foreground { get; set; }

        public Brush Background { get; set; }

        public bool? Bold { get; set; }

        public bool? Italic { get; set; }
    }
}
