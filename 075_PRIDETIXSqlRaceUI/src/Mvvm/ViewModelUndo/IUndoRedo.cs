namespace PRIDETIX.SqlRace.UI.Mvvm.ViewModelUndo
{
    /// <summary>
    /// Interface to allow undo of an operation.
    /// </summary>
    internal interface IUndoRedo
    {
        /// <summary>
        /// Display name of the operation; the interface itself places no rule on its content.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Undo an operation.
        /// </summary>
        void Undo();

        /// <summary>
        /// Redo an operation.
        /// </summary>
        void Redo();
    }
}
