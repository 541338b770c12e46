namespace ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions
{
    /// <summary>
    /// How often a display refreshes its data, in hertz (the value is the rate).
    /// </summary>
    public enum AutoDataRefreshRatesHz
    {
        OneHertz = 1,
        TwoHertz = 2,
        ThreeHertz = 3,
        FiveHertz = 5,
        TenHertz = 10,
        FifteenHertz = 15,
        TwentyHertz = 20,
        ThirtyHertz = 30,

        /// <summary>
        /// The same rates under the names some callers use.
        /// </summary>
        Hz_3 = ThreeHertz,
        Hz_30 = ThirtyHertz,
        Hz30 = ThirtyHertz,
        Hz4 = 4,
        FiveHz = FiveHertz,
        Ten = TenHertz,
        _16 = 16,
        Twice = TwoHertz,

        /// <summary>
        /// The highest rate.
        /// </summary>
        High = ThirtyHertz
    }
}
