namespace ZenteRix.Presentation
{
    /// <summary>
    /// A properties container shown in an auto-hide pop-out rather than a floating window.
    /// </summary>
    public interface IPropertiesContainerAutoHidePopout
    {
    }
}
