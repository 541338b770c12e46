namespace MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities
{
    /// <summary>
    /// What a quad carries, from its first word. An empty quad only fills up a frame.
    /// </summary>
    public enum MessageBlockType : ushort
    {
        Empty = 0,
        Config = 1,
        RowData = 2,
        Event = 3,
        Lap = 4
    }
}
