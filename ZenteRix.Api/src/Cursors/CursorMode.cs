namespace ZenteRix.Api.Cursors
{
    /// <summary>
    /// The cursor that the waveform displays show, as chosen for all of them at once.
    /// </summary>
    public enum CursorMode
    {
        CrossHair,
        Gradient,
        Value
    }
}
