namespace ZenteRix.Api
{
    /// <summary>
    /// The zoom box mode of a display: off, switched on (Active), a box being drawn (Started), or on but idle
    /// (Inactive).
    /// </summary>
    public enum ZoomBoxState
    {
        Off,
        Active,
        Started,
        Inactive
    }
}
