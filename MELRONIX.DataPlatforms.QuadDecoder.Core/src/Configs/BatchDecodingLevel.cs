namespace MELRONIX.DataPlatforms.QuadDecoder.Core.Configs
{
    /// <summary>
    /// How many decoded message blocks the decoder gathers before handing them on: Internal hands on
    /// the blocks of each batch of data buffers it is given, the others gather 10, 100 or 1000
    /// blocks. A session's start and end always hand on what is gathered.
    /// </summary>
    public enum BatchDecodingLevel
    {
        Internal = 0,
        Low = 10,
        Medium = 100,
        High = 1000
    }
}
