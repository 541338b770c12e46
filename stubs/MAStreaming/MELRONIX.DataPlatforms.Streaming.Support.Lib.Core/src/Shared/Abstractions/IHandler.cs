// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions
{
    /// <summary>
    /// Receives the items a service delivers, one call an item.
    /// </summary>
    public interface IHandler<in T>
    {
        void Handle(T obj);
    }
}
