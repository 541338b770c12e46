// Stand-in for Actipro's SyntaxEditor IntelliPrompt: one of the common images (the stand-in draws none, it holds which).
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CommonImageSourceProvider : IImageSourceProvider
    {
        public CommonImageSourceProvider(CommonImage image)
        {
            Image = image;
        }

        public CommonImage Image { get; }
    }
}
