namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Which displays' calculated parameters are refreshed.
    /// </summary>
    public enum RefreshCalculatedParametersMode
    {
        CurrentDisplay,
        EntireWorkbook
    }
}
