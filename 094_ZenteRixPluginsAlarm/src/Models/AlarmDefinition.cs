using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.Alarm.Models
{
    /// <summary>
    /// An alarm as the user defines it: its conditions, trigger and re-trigger periods (in
    /// milliseconds), the group it belongs to and what to do when it triggers. Setters raise
    /// PropertyChanged only when the value changes.
    /// </summary>
    internal sealed class AlarmDefinition : INotifyPropertyChanged
    {
        private string name;
        private string comment;
        private Guid groupGuid;
        private AlarmSourceType alarmSource;
        private int triggerPeriod;
        private int reTriggerPeriod;
        private int debouncePeriod;
        private PriorityType priority;
        private AudioWarningType audioWarningType;
        private bool log;
        private bool warn;
        private bool popUp;
        private bool raiseEvent;
        private bool raiseMarker;
        private bool evaluateForLive;
        private bool evaluateForManual;
        private bool evaluateForLoadSession;
        private bool suspendOnFirstOccurrence;
        private AlarmCondition primaryCondition;
        private AlarmCondition secondaryCondition;

        /// <summary>
        /// A new alarm gets a fresh Guid. Guid has no setter, so an alarm's identity never changes
        /// after construction and never raises PropertyChanged.
        /// </summary>
        public AlarmDefinition()
            : this(Guid.NewGuid())
        {
        }

        public AlarmDefinition(Guid guid)
        {
            this.Guid = guid;
            // Both conditions start as empty instances rather than null. Only the setters below
            // can later store null, because they do not check for it.
            this.primaryCondition = new AlarmCondition();
            this.secondaryCondition = new AlarmCondition();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Guid { get; }

        public string Name
        {
            get => this.name;
            set
            {
                // The static object.Equals treats two nulls as equal and compares strings by
                // value. Assigning an equal string therefore raises nothing.
                if (Equals(this.name, value)) return;
                this.name = value;
                // The event is raised after the field is written, so a handler that reads the
                // property back sees the new value.
                this.OnPropertyChanged();
            }
        }

        public string Comment
        {
            get => this.comment;
            set
            {
                if (Equals(this.comment, value)) return;
                this.comment = value;
                this.OnPropertyChanged();
            }
        }

        public Guid GroupGuid
        {
            get => this.groupGuid;
            set
            {
                // Guid and enum values are boxed for object.Equals and compared by value.
                if (Equals(this.groupGuid, value)) return;
                this.groupGuid = value;
                this.OnPropertyChanged();
            }
        }

        public AlarmSourceType AlarmSource
        {
            get => this.alarmSource;
            set
            {
                if (Equals(this.alarmSource, value)) return;
                this.alarmSource = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Milliseconds. There is no range check, so zero or a negative value is stored as given.
        /// </summary>
        public int TriggerPeriod
        {
            get => this.triggerPeriod;
            set
            {
                if (Equals(this.triggerPeriod, value)) return;
                this.triggerPeriod = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Also milliseconds and unchecked, like TriggerPeriod. This class does not enforce any
        /// relation between the two periods.
        /// </summary>
        public int ReTriggerPeriod
        {
            get => this.reTriggerPeriod;
            set
            {
                if (Equals(this.reTriggerPeriod, value)) return;
                this.reTriggerPeriod = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Kept for older alarm files; the editor always writes it from ReTriggerPeriod.
        /// </summary>
        public int DebouncePeriod
        {
            get => this.debouncePeriod;
            set
            {
                if (Equals(this.debouncePeriod, value)) return;
                this.debouncePeriod = value;
                this.OnPropertyChanged();
            }
        }

        public PriorityType Priority
        {
            get => this.priority;
            set
            {
                if (Equals(this.priority, value)) return;
                this.priority = value;
                this.OnPropertyChanged();
            }
        }

        public AudioWarningType AudioWarningType
        {
            get => this.audioWarningType;
            set
            {
                if (Equals(this.audioWarningType, value)) return;
                this.audioWarningType = value;
                this.OnPropertyChanged();
            }
        }

        public bool Log
        {
            get => this.log;
            set
            {
                if (Equals(this.log, value)) return;
                this.log = value;
                this.OnPropertyChanged();
            }
        }

        public bool Warn
        {
            get => this.warn;
            set
            {
                if (Equals(this.warn, value)) return;
                this.warn = value;
                this.OnPropertyChanged();
            }
        }

        public bool PopUp
        {
            get => this.popUp;
            set
            {
                if (Equals(this.popUp, value)) return;
                this.popUp = value;
                this.OnPropertyChanged();
            }
        }

        public bool RaiseEvent
        {
            get => this.raiseEvent;
            set
            {
                if (Equals(this.raiseEvent, value)) return;
                this.raiseEvent = value;
                this.OnPropertyChanged();
            }
        }

        public bool RaiseMarker
        {
            get => this.raiseMarker;
            set
            {
                if (Equals(this.raiseMarker, value)) return;
                this.raiseMarker = value;
                this.OnPropertyChanged();
            }
        }

        public bool EvaluateForLive
        {
            get => this.evaluateForLive;
            set
            {
                if (Equals(this.evaluateForLive, value)) return;
                this.evaluateForLive = value;
                this.OnPropertyChanged();
            }
        }

        public bool EvaluateForManual
        {
            get => this.evaluateForManual;
            set
            {
                if (Equals(this.evaluateForManual, value)) return;
                this.evaluateForManual = value;
                this.OnPropertyChanged();
            }
        }

        public bool EvaluateForLoadSession
        {
            get => this.evaluateForLoadSession;
            set
            {
                if (Equals(this.evaluateForLoadSession, value)) return;
                this.evaluateForLoadSession = value;
                this.OnPropertyChanged();
            }
        }

        public bool SuspendOnFirstOccurrence
        {
            get => this.suspendOnFirstOccurrence;
            set
            {
                if (Equals(this.suspendOnFirstOccurrence, value)) return;
                this.suspendOnFirstOccurrence = value;
                this.OnPropertyChanged();
            }
        }

        public AlarmCondition PrimaryCondition
        {
            get => this.primaryCondition;
            set
            {
                // What counts as the same condition is decided by AlarmCondition's own Equals.
                // Assigning an instance that is not equal by that test replaces the object and
                // raises PropertyChanged.
                if (Equals(this.primaryCondition, value)) return;
                this.primaryCondition = value;
                this.OnPropertyChanged();
            }
        }

        public AlarmCondition SecondaryCondition
        {
            get => this.secondaryCondition;
            set
            {
                if (Equals(this.secondaryCondition, value)) return;
                this.secondaryCondition = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the name of the calling setter. A call from any other member
        /// would report that member's name instead.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional reads the delegate once, so a handler removed between the check
            // and the call cannot cause a null call. Handlers run synchronously on the setter's
            // thread.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
