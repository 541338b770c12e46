namespace ATLAS
{
    /// <summary>
    /// The coclass interface of LayerClass, over its default interface ILayer3 (whose IID is not
    /// in the tree).
    /// </summary>
    public interface Layer : ILayer3
    {
    }
}
