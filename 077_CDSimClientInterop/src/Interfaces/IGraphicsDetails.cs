/*
 * Describes a render target; PcuSimulator writes pixels straight to the bitmap address using its
 * stride, and falls back to Graphics when that address is zero.
 */
using CDSimClient.Interop.Pcu;

using System.Drawing;

namespace CDSimClient.Interop.Interfaces;

public interface IGraphicsDetails
{
    (HorizontalAlignment Horizontal, VerticalAlignment Vertical) Alignment { get; }
    (IntPtr BitmapAddress, int Stride) Bitmap { get; }
    (int Width, int Height) ClientExtents { get; }
    Graphics Graphics { get; }
}
