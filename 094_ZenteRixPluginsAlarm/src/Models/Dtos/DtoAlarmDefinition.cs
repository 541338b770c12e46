/*
 * Flat serializable form of an alarm definition. The constructor copies a model into the DTO and
 * stores both conditions in one list. ConvertToModel builds a model back from a DTO. It copes with
 * a DTO that lacks a Guid, a second condition or a ReTriggerPeriod.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.Alarm.Models.Dtos
{
    internal sealed class DtoAlarmDefinition
    {
        /// <summary>
        /// Leaves Conditions null until it is assigned. ConvertToModel needs at least one condition
        /// in that list.
        /// </summary>
        public DtoAlarmDefinition()
        {
        }

        public DtoAlarmDefinition(AlarmDefinition alarmDefinition)
        {
            Guid = alarmDefinition.Guid;
            Comment = alarmDefinition.Comment;
            // DebouncePeriod is given the ReTriggerPeriod value, so both properties hold the same
            // number. ConvertToModel reads DebouncePeriod only when ReTriggerPeriod is 0.
            DebouncePeriod = alarmDefinition.ReTriggerPeriod;
            TriggerPeriod = alarmDefinition.TriggerPeriod;
            ReTriggerPeriod = alarmDefinition.ReTriggerPeriod;
            Log = alarmDefinition.Log;
            Name = alarmDefinition.Name;
            Warn = alarmDefinition.Warn;
            // The list always has two entries here, primary at index 0 and secondary at index 1.
            // ConvertToModel reads them back in that order.
            Conditions = new List<AlarmCondition> { alarmDefinition.PrimaryCondition, alarmDefinition.SecondaryCondition };
            GroupGuid = alarmDefinition.GroupGuid;
            Priority = alarmDefinition.Priority;
            AudioWarningType = alarmDefinition.AudioWarningType;
            RaiseEvent = alarmDefinition.RaiseEvent;
            PopUp = alarmDefinition.PopUp;
            RaiseMarker = alarmDefinition.RaiseMarker;
            EvaluateForLive = alarmDefinition.EvaluateForLive;
            EvaluateForManual = alarmDefinition.EvaluateForManual;
            EvaluateForLoadSession = alarmDefinition.EvaluateForLoadSession;
            SuspendOnFirstOccurrence = alarmDefinition.SuspendOnFirstOccurrence;
        }

        public AudioWarningType AudioWarningType { get; set; }

        public string Comment { get; set; }

        public List<AlarmCondition> Conditions { get; set; }

        public int DebouncePeriod { get; set; }

        public bool EvaluateForLive { get; set; }

        public bool EvaluateForManual { get; set; }

        public bool EvaluateForLoadSession { get; set; }

        public Guid GroupGuid { get; set; }

        public Guid Guid { get; set; }

        public bool Log { get; set; }

        public string Name { get; set; }

        public bool PopUp { get; set; }

        public PriorityType Priority { get; set; }

        public bool RaiseEvent { get; set; }

        public bool RaiseMarker { get; set; }

        public int ReTriggerPeriod { get; set; }

        public bool SuspendOnFirstOccurrence { get; set; }

        public int TriggerPeriod { get; set; }

        public bool Warn { get; set; }

        public static AlarmDefinition ConvertToModel(DtoAlarmDefinition dto)
        {
            // An empty Guid is replaced by a new one, so every converted model has a non-empty
            // identity. Converting the same Guid-less DTO twice therefore gives two different
            // Guids. Conditions must hold at least one element for index 0 to exist.
            var alarmDefinition = new AlarmDefinition(dto.Guid == Guid.Empty ? Guid.NewGuid() : dto.Guid)
            {
                PrimaryCondition = dto.Conditions[0],
                Name = dto.Name,
                Comment = dto.Comment,
                Log = dto.Log,
                Warn = dto.Warn,
                GroupGuid = dto.GroupGuid,
                TriggerPeriod = dto.TriggerPeriod,
                ReTriggerPeriod = dto.ReTriggerPeriod,
                Priority = dto.Priority,
                AudioWarningType = dto.AudioWarningType,
                RaiseEvent = dto.RaiseEvent,
                PopUp = dto.PopUp,
                RaiseMarker = dto.RaiseMarker
            };
            // If Conditions has a single element, the secondary becomes a new default
            // AlarmCondition.
            alarmDefinition.SecondaryCondition = dto.Conditions.Count > 1 ? dto.Conditions[1] : new AlarmCondition();
            alarmDefinition.EvaluateForLive = dto.EvaluateForLive;
            alarmDefinition.EvaluateForManual = dto.EvaluateForManual;
            alarmDefinition.EvaluateForLoadSession = dto.EvaluateForLoadSession;
            alarmDefinition.SuspendOnFirstOccurrence = dto.SuspendOnFirstOccurrence;
            // Overrides the value set in the initializer. Example: ReTriggerPeriod 0 and
            // DebouncePeriod 500 give 500, while ReTriggerPeriod 200 keeps 200 whatever
            // DebouncePeriod holds.
            alarmDefinition.ReTriggerPeriod = dto.ReTriggerPeriod == 0 ? dto.DebouncePeriod : dto.ReTriggerPeriod;
            return alarmDefinition;
        }
    }
}
