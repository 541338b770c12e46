/*
 * Symbol shapes: HalfSize and the fallback symbol Draw throw NotImplementedException for Circle,
 * Square and the arrow heads.
 */
namespace ZenteRix.Graphics.Api
{
    public enum SymbolType
    {
        Box,
        Cross,
        SmallPlus,
        Plus,
        Point,
        Circle,
        ClosedArrowHead,
        OpenArrowHead,
        FilledArrowHead,
        Square,
        LargePoint
    }
}
