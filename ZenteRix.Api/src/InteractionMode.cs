namespace ZenteRix.Api
{
    /// <summary>
    /// What the mouse is doing on a display.
    /// </summary>
    public enum InteractionMode
    {
        None,
        Normal,
        Move,
        Zoom,
        ZoomBox,
        ZoomingWithZoomBox,
        Reference,
        LinearReference,
        DraggingReferenceLine,
        MouseOverAxis,
        MouseOverGraph,
        DoubleClickActiveParameter
    }
}
