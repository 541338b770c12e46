using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;

namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// An event as a PGV describes it, found by the Identifier logged with each occurrence.
    /// </summary>
    public class EventDescriptionInfo
    {
        public uint Identifier { get; init; }

        public string Key { get; init; }

        public string AppName { get; init; } = string.Empty;

        public string Description { get; init; } = string.Empty;

        public EventPriority Priority { get; init; }

        public EventHolderInfo EventHolderInfoW1 { get; init; }

        public EventHolderInfo EventHolderInfoW2 { get; init; }

        public EventHolderInfo EventHolderInfoW3 { get; init; }
    }
}
