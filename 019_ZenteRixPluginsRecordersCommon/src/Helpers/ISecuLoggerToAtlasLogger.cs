/*
 * A data-platform logger that also exposes an Api.Core.Diagnostics logger through AtlasLogger.
 */
namespace ZenteRix.Plugins.Recorders.Common.Helpers
{
    using MELRONIX.DataPlatforms.Abstractions.Logging;

    public interface ISecuLoggerToAtlasLogger : ILogger
    {
        Api.Core.Diagnostics.ILogger AtlasLogger { get; }
    }
}
