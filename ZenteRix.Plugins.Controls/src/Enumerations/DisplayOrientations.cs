namespace ZenteRix.Plugins.Controls.Enumerations
{
    /// <summary>
    /// Which way a display lays out its items.
    /// </summary>
    public enum DisplayOrientations
    {
        Vertical,
        Horizontal
    }
}
