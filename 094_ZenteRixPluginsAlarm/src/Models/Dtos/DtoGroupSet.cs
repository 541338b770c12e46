/*
 * Serializable pair of a group set's number and its enabled flag. DtoAlarmGroup sorts instances
 * into its two lists by SetNumber.
 */
namespace ZenteRix.Plugins.Alarm.Models.Dtos
{
    internal sealed class DtoGroupSet
    {
        public DtoGroupSet()
        {
        }

        public DtoGroupSet(GroupSet groupSet)
        {
            Enabled = groupSet.Enabled;
            SetNumber = groupSet.SetNumber;
        }

        public bool Enabled { get; set; }

        public int SetNumber { get; set; }
    }
}
