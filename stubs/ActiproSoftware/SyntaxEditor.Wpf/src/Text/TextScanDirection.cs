// Stand-in for Actipro's SyntaxEditor text framework: the direction a snapshot reader mostly scans in.
namespace ActiproSoftware.Text
{
    public enum TextScanDirection
    {
        Forward,
        Backward
    }
}
