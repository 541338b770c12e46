using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.Alarm.Models
{
    /// <summary>
    /// One condition of an alarm: a parameter compared with a value, or an event id; a secondary
    /// condition is joined to the primary one by its LogicOperatorType. The Guid identifies the
    /// condition to the definition store and is kept by CopyFrom.
    /// </summary>
    internal sealed class AlarmCondition : INotifyPropertyChanged
    {
        private ConditionType conditionType;
        private string eventId;
        private string parameterName;
        private OperatorType operatorType;
        private string value;
        private LogicOperatorType logicOperatorType;

        public AlarmCondition()
        {
            // Every new condition gets a fresh Guid. Keeping an identity means setting Guid
            // afterwards or copying into an existing instance.
            this.Guid = Guid.NewGuid();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Changing Guid raises no PropertyChanged, unlike the other settings.
        /// </summary>
        public Guid Guid { get; set; }

        public ConditionType ConditionType
        {
            get => this.conditionType;
            set
            {
                // PropertyChanged fires only on a real change. Strings compare by value, and null
                // equals null, so assigning an equal value, as CopyFrom does for unchanged
                // settings, stays silent.
                if (Equals(this.conditionType, value)) return;
                this.conditionType = value;
                this.OnPropertyChanged();
            }
        }

        public string EventId
        {
            get => this.eventId;
            set
            {
                if (Equals(this.eventId, value)) return;
                this.eventId = value;
                this.OnPropertyChanged();
            }
        }

        public string ParameterName
        {
            get => this.parameterName;
            set
            {
                if (Equals(this.parameterName, value)) return;
                this.parameterName = value;
                this.OnPropertyChanged();
            }
        }

        public OperatorType OperatorType
        {
            get => this.operatorType;
            set
            {
                if (Equals(this.operatorType, value)) return;
                this.operatorType = value;
                this.OnPropertyChanged();
            }
        }

        public string Value
        {
            get => this.value;
            set
            {
                if (Equals(this.value, value)) return;
                this.value = value;
                this.OnPropertyChanged();
            }
        }

        public LogicOperatorType LogicOperatorType
        {
            get => this.logicOperatorType;
            set
            {
                if (Equals(this.logicOperatorType, value)) return;
                this.logicOperatorType = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Takes every setting of the other condition, but not its Guid; each changed value raises
        /// PropertyChanged.
        /// </summary>
        public void CopyFrom(AlarmCondition other)
        {
            // other must not be null; the first read of it would throw.
            this.ConditionType = other.ConditionType;
            this.EventId = other.EventId;
            this.ParameterName = other.ParameterName;
            this.OperatorType = other.OperatorType;
            this.Value = other.Value;
            this.LogicOperatorType = other.LogicOperatorType;
        }

        /// <summary>
        /// CallerMemberName supplies the property name, so setters call this with no argument.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers nothing is invoked.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
