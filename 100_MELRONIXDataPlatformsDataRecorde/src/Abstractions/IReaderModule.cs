/*
 * Extends the module lifecycle with four services a reader exposes: session notifications, data
 * format lookup, data feeding and session information.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public interface IReaderModule : IModule
    {
        ISessionStateChangeNotifier SessionStateChangeNotifier { get; }
        IDataFormatInfoProvider DataFormatInfoProvider { get; }
        IDataFeeder DataFeeder { get; }
        ISessionInfoProvider SessionInfoProvider { get; }
    }
}
