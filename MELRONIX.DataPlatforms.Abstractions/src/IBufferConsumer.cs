using System.Threading.Tasks;

namespace MELRONIX.DataPlatforms.Abstractions
{
    /// <summary>
    /// Takes the items a buffer hands out, one call an item, in the order they were written.
    /// </summary>
    public interface IBufferConsumer<in T>
    {
        Task Consume(T item);
    }
}
