using System.Runtime.CompilerServices;

using SystemGraphics = System.Drawing.Graphics;
using GdiSmoothingMode = System.Drawing.Drawing2D.SmoothingMode;

namespace ZenteRix.Graphics.Renderer.Bitmap
{
    internal sealed partial class GdiGraphics
    {
        /// <summary>
        /// The System.Drawing Graphics on the memory DC, made on first use and kept until raw HDC
        /// or pixel access disposes it (which flushes its drawing into the bitmap).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private SystemGraphics GetGraphics()
        {
            if (this.cachedGraphics is null)
            {
                this.cachedGraphics = SystemGraphics.FromHdc(this.cachedHdc);
                this.cachedGraphics.SmoothingMode = this.graphicsOptions.Antialiasing ? GdiSmoothingMode.AntiAlias : GdiSmoothingMode.None;
            }

            this.isFlushRequired = true;

            return this.cachedGraphics;
        }
    }
}
