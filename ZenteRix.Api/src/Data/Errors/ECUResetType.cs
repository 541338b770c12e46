namespace ZenteRix.Api.Data.Errors
{
    /// <summary>
    /// When the error list starts again: never, or at each lap crossing.
    /// </summary>
    public enum ECUResetType
    {
        None,
        OnLapCrossing
    }
}
