namespace ATLAS
{
    /// <summary>
    /// The layer's default interface as LayerClass lists it. LayerClass implements no member of its
    /// own for it, so it adds none to ILayer2; its IID is not in the tree, so it carries none.
    /// </summary>
    public interface ILayer3 : ILayer2
    {
    }
}
