using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Receives the progress (0 to 1) of reading sessions from a data source.
    /// </summary>
    public interface IProgressSessionProcessingStatusUpdate : IProgress<double>
    {
    }
}
