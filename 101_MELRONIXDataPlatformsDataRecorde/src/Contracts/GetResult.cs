/*
 * Generic holder exposing a single readonly item given to its constructor.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

internal class GetResult<T>
{
    public readonly T Item;
    public GetResult(bool exist, T item)
    {
        this.Item = item;
    }
}
