namespace ZenteRix.Platform.Presentation.Wpf.EventArguments
{
    /// <summary>
    /// What changed on a page.
    /// </summary>
    public enum PageEventAction
    {
        SelectionChanged,
        TitleChanged
    }
}
