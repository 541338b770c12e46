/*
 * Serializable form of an alarm group. It splits the group's sets into two lists by set number.
 * The three evaluation flags are nullable and default to false.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.Alarm.Models.Dtos
{
    internal sealed class DtoAlarmGroup
    {
        /// <summary>
        /// This constructor leaves GroupSets and GroupSetsExpanded null.
        /// </summary>
        public DtoAlarmGroup()
        {
        }

        public DtoAlarmGroup(AlarmGroup group)
        {
            Guid = group.Guid;
            Name = group.Name;
            GroupSets = new List<DtoGroupSet>();
            GroupSetsExpanded = new List<DtoGroupSet>();
            SetGroups(group.GroupSets);
            EvaluateForLive = group.EvaluateForLive;
            EvaluateForManual = group.EvaluateForManual;
            EvaluateForLoadSession = group.EvaluateForLoadSession;
        }

        public List<DtoGroupSet> GroupSets { get; set; }

        public List<DtoGroupSet> GroupSetsExpanded { get; set; }

        public bool? EvaluateForLive { get; set; } = false;

        public bool? EvaluateForManual { get; set; } = false;

        public bool? EvaluateForLoadSession { get; set; } = false;

        public Guid Guid { get; set; }

        public string Name { get; set; }

        private void SetGroups(IEnumerable<GroupSet> groups)
        {
            foreach (var group in groups)
            {
                // Set numbers up to and including 15 go to GroupSets, and higher ones to
                // GroupSetsExpanded. For example, set 15 lands in GroupSets and set 16 in
                // GroupSetsExpanded.
                if (group.SetNumber <= 15)
                    GroupSets.Add(new DtoGroupSet(group));
                else
                    GroupSetsExpanded.Add(new DtoGroupSet(group));
            }
        }
    }
}
