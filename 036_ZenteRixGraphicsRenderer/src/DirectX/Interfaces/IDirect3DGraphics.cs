/*
 * Extends the internal graphics contract with DrawQuad overloads for Direct3D. A quad is given
 * either by two corners, optionally with a rotation angle and rX and rY, or by four explicit
 * corners. It is filled with a solid colour or a ShaderResourceView texture, optionally with
 * per-corner texture coordinates. The texture overloads take disableBlending, which is false
 * unless the caller sets it.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Renderer.Interfaces;
using SharpDX.Direct3D11;

namespace ZenteRix.Graphics.Renderer.DirectX.Interfaces
{
    internal interface IDirect3DGraphics : IGraphicsInternal
    {
        #region Methods

        void DrawQuad(int x1, int y1, int x2, int y2, double rotationAngle, int rX, int rY, AtlasColor colour);

        void DrawQuad(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, AtlasColor colour);

        void DrawQuad(int x1, int y1, int x2, int y2, ShaderResourceView texture, bool disableBlending = false);

        void DrawQuad(int x1, int y1, int x2, int y2, float tX1, float tY1, float tX2, float tY2, ShaderResourceView texture, bool disableBlending = false);

        void DrawQuad(int x1, int y1, int x2, int y2, double rotationAngle, int rX, int rY, ShaderResourceView texture, bool disableBlending = false);

        void DrawQuad(int x1, int y1, int x2, int y2, float tX1, float tY1, float tX2, float tY2, double rotationAngle, int rX, int rY, ShaderResourceView texture, bool disableBlending = false);

        void DrawQuad(int x1, int y1, int x2, int y2, int x3, int y3, int x4, int y4, float tX1, float tY1, float tX2, float tY2, float tX3, float tY3, float tX4, float tY4, ShaderResourceView texture, bool disableBlending = false);

        #endregion
    }
}
