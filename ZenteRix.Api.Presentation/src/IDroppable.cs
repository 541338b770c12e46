namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A view model that takes dropped data.
    /// </summary>
    public interface IDroppable
    {
        /// <summary>
        /// Takes the data (at the target, when given); with removeDragSource the data leaves its source. False when
        /// the data was not taken.
        /// </summary>
        bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false);

        /// <summary>
        /// The data types the target takes; none unless the target names them.
        /// </summary>
        System.Type[] DataTypes => System.Array.Empty<System.Type>();
    }
}
