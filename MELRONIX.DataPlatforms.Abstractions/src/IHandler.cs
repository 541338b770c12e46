namespace MELRONIX.DataPlatforms.Abstractions
{
    /// <summary>
    /// Receives items one at a time.
    /// </summary>
    public interface IHandler<in T>
    {
        void Handle(T obj);
    }
}
