/*
 * Optional symbol drawing: without it, the Draw extension draws Box, Cross, plus and point shapes
 * itself.
 */
using ZenteRix.Api.Core;

namespace ZenteRix.Graphics.Api.Interfaces
{
    public interface IDrawSymbols
    {
        void DrawSymbol(SymbolType symbol, int x, int y, AtlasColor colour);
    }
}
