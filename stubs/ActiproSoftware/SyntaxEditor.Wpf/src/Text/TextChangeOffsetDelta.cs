// Stand-in for Actipro's SyntaxEditor text framework: how the offsets of a text change's operations relate.
namespace ActiproSoftware.Text
{
    public enum TextChangeOffsetDelta
    {
        SequentialOnly
    }
}
