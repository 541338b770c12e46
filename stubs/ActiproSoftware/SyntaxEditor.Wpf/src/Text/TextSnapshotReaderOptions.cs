// Stand-in for Actipro's SyntaxEditor text framework: a snapshot reader's token-buffering hints (the stand-in lexes a snapshot whole, so they only are held).
namespace ActiproSoftware.Text
{
    public class TextSnapshotReaderOptions
    {
        public TextScanDirection PrimaryScanDirection { get; set; }

        public int InitialTokenLoadBufferLength { get; set; }

        public int DefaultTokenLoadBufferLength { get; set; }
    }
}
