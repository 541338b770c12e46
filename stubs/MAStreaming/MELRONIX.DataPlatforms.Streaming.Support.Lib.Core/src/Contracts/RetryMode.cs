// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts
{
    /// <summary>
    /// Permanent keeps retrying a lost connection.
    /// </summary>
    public enum RetryMode
    {
        Permanent
    }
}
