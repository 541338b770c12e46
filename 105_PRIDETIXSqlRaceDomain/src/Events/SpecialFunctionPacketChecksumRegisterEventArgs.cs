/*
 * Carries a recorder friendly name, an unlock list string and a ushort app id as the payload of
 * SpecialFunctionPacketChecksumRegisterEvent. All three are set only in the constructor.
 */
namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SpecialFunctionPacketChecksumRegisterEventArgs
    {
        public SpecialFunctionPacketChecksumRegisterEventArgs(string recorderFriendlyName, string unlockList, ushort appId)
        {
            RecorderFriendlyName = recorderFriendlyName;
            UnlockList = unlockList;
            AppId = appId;
        }

        public string RecorderFriendlyName { get; private set; }
        public string UnlockList { get; private set; }
        public ushort AppId { get; private set; }
    }
}
