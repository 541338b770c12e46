namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// One of the three data words an event carries.
    /// </summary>
    public class EventHolderInfo
    {
        public IBaseConversionInfo Conversion { get; init; }
    }
}
