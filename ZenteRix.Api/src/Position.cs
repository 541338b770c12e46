namespace ZenteRix.Api
{
    /// <summary>
    /// The side of the window a tool window docks to.
    /// </summary>
    public enum Position
    {
        Left,
        Top,
        Right,
        Bottom,
        South,
        East,
        SouthWest,
        SouthEast
    }
}
