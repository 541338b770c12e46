using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A <see cref="DisposableBindableBase"/> whose values a grid also reads through a string indexer, which the derived class
    /// declares with the value type it gives.
    /// </summary>
    public abstract class DisposableBindableBaseWithIndexer : DisposableBindableBase
    {
    }
}
