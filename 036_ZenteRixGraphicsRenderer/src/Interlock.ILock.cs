namespace ZenteRix.Graphics.Renderer
{
    internal static partial class Interlock
    {
        /// <summary>
        /// A lock made by <see cref="CreateLock"/>, taken through <see cref="TryLock"/> or
        /// <see cref="WaitForLock"/>.
        /// </summary>
        public interface ILock
        {
        }
    }
}
