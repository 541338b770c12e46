namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A dragged item of no more specific kind, with the source it is dragged out of.
    /// </summary>
    public sealed class DraggableObject
    {
        public DraggableObject(object item, IDraggable source)
        {
            Item = item;
            Source = source;
        }

        public object Item { get; }

        public IDraggable Source { get; }
    }
}
