namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Where in a view model a drop lands.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// The index the dropped items go to.
        /// </summary>
        int TargetIndex { get; }
    }
}
