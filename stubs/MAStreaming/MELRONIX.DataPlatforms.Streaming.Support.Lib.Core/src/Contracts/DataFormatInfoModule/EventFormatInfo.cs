// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.DataFormatInfoModule
{
    public class EventFormatInfo
    {
        public EventFormatInfo(ulong dataFormatId, string eventName)
        {
            DataFormatId = dataFormatId;
            EventName = eventName;
        }

        public ulong DataFormatId { get; }
        public string EventName { get; }
    }
}
