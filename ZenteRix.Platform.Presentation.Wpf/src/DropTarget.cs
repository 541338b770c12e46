using ZenteRix.Api.Presentation;

namespace ZenteRix.Platform.Presentation.Wpf
{
    /// <summary>
    /// <see cref="IDropTarget"/>: the index the dropped items go to.
    /// </summary>
    public sealed class DropTarget : IDropTarget
    {
        public DropTarget(int targetIndex)
        {
            TargetIndex = targetIndex;
        }

        public int TargetIndex { get; }
    }
}
