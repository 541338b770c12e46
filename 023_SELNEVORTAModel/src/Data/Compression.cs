namespace SELNEVO.RTA.Model.Data
{
    /// <summary>
    /// Compression of the packed bytes of a chunk. Chunk transfer headers carry changes of this
    /// value (deltas), starting from <see cref="None"/>.
    /// </summary>
    public enum Compression
    {
        None = 0,
        Brotli = 1
    }
}
