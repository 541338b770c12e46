/*
 * Links a main session to an associate session under a group string; it is the payload of the
 * SessionAssociationUpdated events.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts
{
    public class RecorderSessionAssociationInfo
    {
        public readonly RecorderSessionInfo MainSessionInfo;
        public readonly RecorderSessionInfo AssociateSessionInfo;
        public readonly string Group;

        public RecorderSessionAssociationInfo(RecorderSessionInfo mainSessionInfo, RecorderSessionInfo associateSessionInfo, string group)
        {
            MainSessionInfo = mainSessionInfo;
            AssociateSessionInfo = associateSessionInfo;
            Group = group;
        }
    }
}
