using System;
using PRIDETIX.SqlRaceDistribution.Messaging.Enumerators;

namespace PRIDETIX.SqlRaceDistribution.Messaging
{
    /// <summary>
    /// A state change of one distribution dialogue, with a message to show.
    /// </summary>
    public class DistributionNotificationEventArgs : EventArgs
    {
        public DistributionNotificationEventArgs(Guid dialogueId, DistributionDialogStatus dialogueStatus, string message)
        {
            DialogueId = dialogueId;
            DialogueStatus = dialogueStatus;
            Message = message;
        }

        public Guid DialogueId { get; }

        public DistributionDialogStatus DialogueStatus { get; }

        public string Message { get; }
    }
}
