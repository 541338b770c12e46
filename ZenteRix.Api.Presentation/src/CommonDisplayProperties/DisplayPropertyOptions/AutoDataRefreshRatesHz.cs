namespace ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions
{
    /// <summary>
    /// How often a display refreshes its data, in hertz (the value is the rate).
    /// </summary>
    public enum AutoDataRefreshRatesHz
    {
        OneHertz = 1,
        TwoHertz = 2,
        FiveHertz = 5,
        TenHertz = 10,
        FifteenHertz = 15,
        TwentyHertz = 20,
        ThirtyHertz = 30
    }
}
