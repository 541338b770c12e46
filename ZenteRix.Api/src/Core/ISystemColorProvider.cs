namespace ZenteRix.Api.Core
{
    /// <summary>
    /// Hands out the system colours, each to one taker until it is released.
    /// </summary>
    public interface ISystemColorProvider
    {
        /// <summary>
        /// Takes the colour when it is free.
        /// </summary>
        bool TryTakeColor(AtlasColor color);

        /// <summary>
        /// Takes the first free colour in order (the first colour again when all are taken).
        /// </summary>
        AtlasColor TakeNextColor();

        void ReleaseColor(AtlasColor color);
    }
}
