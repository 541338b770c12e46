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
        Debug,
        // Names the stream reader (102) and the USB logger recorder (083) map their own values to.
        Fatal,
        SystemError,
        Tracking,
        Warning,
        UserInformation,
        Normal,
        Urgent,
        NONE,
        INFORMATIVE,
        CAUTION,
        WARNING,
        PREWARNING
    }
}
