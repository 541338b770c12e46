/*
 * Optional image drawing: the image Draw extensions return false when graphics lacks this.
 */
namespace ZenteRix.Graphics.Api.Interfaces
{
    public interface IDrawImages
    {
        void DrawImage(IGraphicsImage image, int x, int y);
    }
}
