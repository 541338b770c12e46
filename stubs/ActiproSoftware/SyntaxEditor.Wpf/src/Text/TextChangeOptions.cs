// Stand-in for Actipro's SyntaxEditor text framework: options of a text change (its operations' offsets all name the snapshot it was made on).
namespace ActiproSoftware.Text
{
    public class TextChangeOptions
    {
        public TextChangeOffsetDelta OffsetDelta { get; set; }

        public bool RetainSelection { get; set; }
    }
}
