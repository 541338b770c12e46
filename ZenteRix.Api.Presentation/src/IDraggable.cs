namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A source that items can be dragged out of.
    /// </summary>
    public interface IDraggable
    {
        /// <summary>
        /// Removes the dragged item from the source once it was dropped elsewhere.
        /// </summary>
        void Remove(object item);
    }
}
