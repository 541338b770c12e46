using System;

namespace MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities
{
    /// <summary>
    /// A block the quad decoder found in the data of a session; TimestampEpoch is the time that
    /// logged times count from.
    /// </summary>
    public interface IMessageBlockInfo
    {
        string DataSource { get; }

        string SessionKey { get; }

        DateTimeOffset TimestampEpoch { get; }
    }
}
