namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    /// <summary>
    /// Event priorities, listed from most to least severe.
    /// </summary>
    public enum EventPriority
    {
        Critical, 
        High,
        Medium,
        Low,
        Debug
    }
}
