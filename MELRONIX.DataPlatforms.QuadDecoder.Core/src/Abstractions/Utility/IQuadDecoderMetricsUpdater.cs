namespace MELRONIX.DataPlatforms.QuadDecoder.Core.Abstractions.Utility
{
    /// <summary>
    /// Counts the quads the decoder decodes, and those it skips as empty, per session.
    /// </summary>
    public interface IQuadDecoderMetricsUpdater
    {
        void IncrementDecodedQuads(string dataSource, string sessionKey, int count);

        void IncrementEmptyQuads(string dataSource, string sessionKey, int count);
    }
}
