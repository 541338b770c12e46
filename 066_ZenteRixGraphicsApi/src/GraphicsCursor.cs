/*
 * Cursor shapes that a graphics surface can be asked to show. Members take values counting up from
 * 0 in declaration order, so AppStarting is 0 and Zoom is 25. Adding a member earlier in the list
 * renumbers every member after it.
 */
namespace ZenteRix.Graphics.Api
{
    public enum GraphicsCursor
    {
        AppStarting,
        Arrow,
        Cross,
        Hand,
        Help,
        IBeam,
        No,
        None,
        ScrollE,
        ScrollN,
        ScrollNE,
        ScrollNW,
        ScrollS,
        ScrollSE,
        ScrollSW,
        ScrollW,
        ScrollWE,
        SizeAll,
        SizeNESW,
        SizeNS,
        SizeNWSE,
        SizeWE,
        Swap,
        UpArrow,
        Wait,
        Zoom,
        // The names the Windows Forms surface (039) maps to System.Windows.Forms.Cursors.
        Normal,
        /// <summary>
        /// Normal through Reference are separate members, not aliases, with values 26 to 43, so
        /// Normal is not equal to Arrow.
        /// </summary>
        PanEast,
        PanNorth,
        PanNorthEast,
        PanNorthWest,
        PanSouth,
        PanSouthEast,
        PanSouthWest,
        PanWest,
        SizeHorizontally,
        SizeNorthEastSouthWest,
        SizeNorthSouth,
        SizeNorthWestSouthEast,
        SizeWestEast,
        // Asked for by the display plug-ins (049, 057).
        Default,
        MoveCross,
        Pencil,
        Reference
    }
}
