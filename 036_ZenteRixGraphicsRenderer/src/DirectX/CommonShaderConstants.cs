/*
 * A shader constant block of four floats named for a screen-to-clip mapping, laid out in sequence
 * at 4-byte packing. ByteSize is measured once.
 */
using System.Runtime.InteropServices;
using SharpDX;
namespace ZenteRix.Graphics.Renderer.DirectX;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct CommonShaderConstants
{
    public static readonly int ByteSize = Utilities.SizeOf<CommonShaderConstants>();

    public float ScreenToClipX0;
    public float ScreenToClipX1;
    public float ScreenToClipY0;
    public float ScreenToClipY1;
}
