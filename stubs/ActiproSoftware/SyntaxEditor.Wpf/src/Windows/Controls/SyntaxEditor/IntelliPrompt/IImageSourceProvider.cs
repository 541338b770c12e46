// Stand-in for Actipro's SyntaxEditor IntelliPrompt: names the image shown beside an item.
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IImageSourceProvider
    {
    }
}
