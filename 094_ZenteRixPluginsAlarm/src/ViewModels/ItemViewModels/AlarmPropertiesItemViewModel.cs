/*
 * Holds an editable copy of one alarm definition's settings for a properties view.
 * SyncFromDefinition fills it from the definition and SyncToDefinition writes it back, so edits
 * stay local until a sync is called. While it is alive it also listens to the definition's
 * PropertyChanged and mirrors each named change into the matching property. The definition's
 * RaiseMarker value appears here as SetMarker. Every property setter raises PropertyChanged only
 * when the value actually changes, which stops a write-back from echoing back as another round of
 * notifications.
 */
using System;
using System.ComponentModel;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Alarm.Events;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels
{
    internal sealed class AlarmPropertiesItemViewModel : ViewModelBase
    {
        /// <summary>
        /// The definition this item edits. It is set once in the constructor and is the source and
        /// target of both sync methods.
        /// </summary>
        public readonly AlarmDefinition AlarmDefinition;
        private AudioWarningType audioWarningType;
        private string comment;
        private Guid groupGuid;
        private bool log;
        private string name;
        private bool popUp;
        private AlarmCondition primaryCondition;
        private PriorityType priority;
        private bool raiseEvent;
        private bool setMarker;
        private int reTriggerPeriod;
        private AlarmCondition secondaryCondition;
        private bool suspendOnFirstOccurrence;
        private int triggerPeriod;
        private bool warn;

        /// <summary>
        /// Null throws at once. The handler is attached before SyncFromDefinition, so the item
        /// starts with current values and then follows later changes on the definition.
        /// </summary>
        public AlarmPropertiesItemViewModel([NotNull] AlarmDefinition alarmDefinition)
        {
            if (alarmDefinition == null)
                throw new ArgumentNullException(nameof(alarmDefinition));

            AlarmDefinition = alarmDefinition;
            AlarmDefinition.PropertyChanged += AlarmDefinitionOnPropertyChanged;
            // The item owns two fresh conditions instead of holding the definition's own objects.
            // SyncFromDefinition fills them through CopyFrom, so edits to them do not reach the
            // definition before SyncToDefinition.
            primaryCondition = new AlarmCondition();
            secondaryCondition = new AlarmCondition();
            groupGuid = alarmDefinition.GroupGuid;
            // Set true on every construction, and nothing in this class clears it. Callers read
            // and change it themselves.
            New = true;

            SyncFromDefinition();
        }

        /// <summary>
        /// Setter pattern shared by all properties below: compare, return on an equal value,
        /// otherwise store and raise PropertyChanged with the property's name.
        /// </summary>
        public AudioWarningType AudioWarningType
        {
            set
            {
                if (audioWarningType == value)
                    return;
                audioWarningType = value;
                NotifyPropertyChanged(nameof(AudioWarningType));
            }
            get { return audioWarningType; }
        }

        public string Comment
        {
            set
            {
                if (comment == value)
                    return;
                comment = value;
                NotifyPropertyChanged(nameof(Comment));
            }
            get { return comment; }
        }

        public Guid GroupGuid
        {
            set
            {
                if (groupGuid == value)
                    return;
                groupGuid = value;
                NotifyPropertyChanged(nameof(GroupGuid));
            }
            get { return groupGuid; }
        }

        public bool Log
        {
            set
            {
                if (log == value)
                    return;
                log = value;
                NotifyPropertyChanged(nameof(Log));
            }
            get { return log; }
        }

        public string Name
        {
            set
            {
                if (name == value)
                    return;
                name = value;
                NotifyPropertyChanged(nameof(Name));
            }
            get { return name; }
        }

        public bool New
        {
            set;
            get;
        }

        public bool PopUp
        {
            set
            {
                if (popUp == value)
                    return;
                popUp = value;
                NotifyPropertyChanged(nameof(PopUp));
            }
            get { return popUp; }
        }

        /// <summary>
        /// Compares references, not contents. Because the syncs copy into the existing objects with
        /// CopyFrom, they never replace this object and never raise PrimaryCondition here.
        /// </summary>
        public AlarmCondition PrimaryCondition
        {
            set
            {
                if (primaryCondition == value)
                    return;
                primaryCondition = value;
                NotifyPropertyChanged(nameof(PrimaryCondition));
            }
            get { return primaryCondition; }
        }

        public PriorityType Priority
        {
            set
            {
                if (priority == value)
                    return;
                priority = value;
                NotifyPropertyChanged(nameof(Priority));
            }
            get { return priority; }
        }

        public bool RaiseEvent
        {
            set
            {
                if (raiseEvent == value)
                    return;
                raiseEvent = value;
                NotifyPropertyChanged(nameof(RaiseEvent));
            }
            get { return raiseEvent; }
        }

        public bool SetMarker
        {
            set
            {
                if (setMarker == value)
                    return;
                setMarker = value;
                NotifyPropertyChanged(nameof(SetMarker));
            }
            get { return setMarker; }
        }

        /// <summary>
        /// Equals on two ints gives the same result as ==, so only a different period raises
        /// PropertyChanged.
        /// </summary>
        public int ReTriggerPeriod
        {
            set
            {
                if (Equals(reTriggerPeriod, value))
                    return;
                reTriggerPeriod = value;
                NotifyPropertyChanged(nameof(ReTriggerPeriod));
            }
            get { return reTriggerPeriod; }
        }

        public AlarmCondition SecondaryCondition
        {
            set
            {
                if (secondaryCondition == value)
                    return;
                secondaryCondition = value;
                NotifyPropertyChanged(nameof(SecondaryCondition));
            }
            get { return secondaryCondition; }
        }

        public bool SuspendOnFirstOccurrence
        {
            set
            {
                if (suspendOnFirstOccurrence == value)
                    return;
                suspendOnFirstOccurrence = value;
                NotifyPropertyChanged(nameof(SuspendOnFirstOccurrence));
            }
            get { return suspendOnFirstOccurrence; }
        }

        public int TriggerPeriod
        {
            set
            {
                if (Equals(triggerPeriod, value))
                    return;
                triggerPeriod = value;
                NotifyPropertyChanged(nameof(TriggerPeriod));
            }
            get { return triggerPeriod; }
        }

        public bool Warn
        {
            set
            {
                if (warn == value)
                    return;
                warn = value;
                NotifyPropertyChanged(nameof(Warn));
            }
            get { return warn; }
        }

        /// <summary>
        /// Copies every editable value from the definition through the property setters, so only
        /// the values that differ raise PropertyChanged. The constructor calls it, and it can be
        /// called again to discard local edits.
        /// </summary>
        public void SyncFromDefinition()
        {
            Name = AlarmDefinition.Name;
            Comment = AlarmDefinition.Comment;
            ReTriggerPeriod = AlarmDefinition.ReTriggerPeriod;
            TriggerPeriod = AlarmDefinition.TriggerPeriod;
            // CopyFrom fills the item's own condition objects in place, so bindings keep the same
            // instances.
            PrimaryCondition.CopyFrom(AlarmDefinition.PrimaryCondition);
            SecondaryCondition.CopyFrom(AlarmDefinition.SecondaryCondition);
            Log = AlarmDefinition.Log;
            Warn = AlarmDefinition.Warn;
            GroupGuid = AlarmDefinition.GroupGuid;
            Priority = AlarmDefinition.Priority;
            AudioWarningType = AlarmDefinition.AudioWarningType;
            // This assigns through the PopUp property, so a changed value raises PropertyChanged
            // for PopUp during a sync.
            PopUp = AlarmDefinition.PopUp;
            RaiseEvent = AlarmDefinition.RaiseEvent;
            // The definition's RaiseMarker value is stored as SetMarker.
            SetMarker = AlarmDefinition.RaiseMarker;
            SuspendOnFirstOccurrence = AlarmDefinition.SuspendOnFirstOccurrence;
        }

        /// <summary>
        /// Writes every local value into the definition. If the definition raises PropertyChanged
        /// for these writes, AlarmDefinitionOnPropertyChanged copies the same values back, and the
        /// equality checks in the setters stop a second notification.
        /// </summary>
        public void SyncToDefinition()
        {
            AlarmDefinition.Name = Name;
            AlarmDefinition.Comment = Comment;
            // The definition's DebouncePeriod and ReTriggerPeriod both receive the local
            // ReTriggerPeriod value.
            AlarmDefinition.DebouncePeriod = ReTriggerPeriod;
            AlarmDefinition.ReTriggerPeriod = ReTriggerPeriod;
            AlarmDefinition.TriggerPeriod = TriggerPeriod;
            AlarmDefinition.PrimaryCondition.CopyFrom(PrimaryCondition);
            AlarmDefinition.SecondaryCondition.CopyFrom(SecondaryCondition);
            AlarmDefinition.Log = Log;
            AlarmDefinition.Warn = Warn;
            AlarmDefinition.GroupGuid = GroupGuid;
            AlarmDefinition.Priority = Priority;
            AlarmDefinition.AudioWarningType = AudioWarningType;
            AlarmDefinition.PopUp = PopUp;
            AlarmDefinition.RaiseEvent = RaiseEvent;
            AlarmDefinition.RaiseMarker = SetMarker;
            AlarmDefinition.SuspendOnFirstOccurrence = SuspendOnFirstOccurrence;
        }

        /// <summary>
        /// Detaches the mirror handler, so the definition no longer calls into this item after it
        /// is disposed.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            if (AlarmDefinition != null)
                AlarmDefinition.PropertyChanged -= AlarmDefinitionOnPropertyChanged;

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Maps each property name from the definition to the matching local property. Names
        /// without a case, such as DebouncePeriod, are ignored. The two conditions are refreshed in
        /// place with CopyFrom rather than by assignment.
        /// </summary>
        private void AlarmDefinitionOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(AlarmDefinition.Name):
                    Name = AlarmDefinition.Name;
                    break;
                case nameof(AlarmDefinition.Comment):
                    Comment = AlarmDefinition.Comment;
                    break;
                case nameof(AlarmDefinition.ReTriggerPeriod):
                    ReTriggerPeriod = AlarmDefinition.ReTriggerPeriod;
                    break;
                case nameof(AlarmDefinition.TriggerPeriod):
                    TriggerPeriod = AlarmDefinition.TriggerPeriod;
                    break;
                case nameof(AlarmDefinition.PrimaryCondition):
                    PrimaryCondition.CopyFrom(AlarmDefinition.PrimaryCondition);
                    break;
                case nameof(AlarmDefinition.Log):
                    Log = AlarmDefinition.Log;
                    break;
                case nameof(AlarmDefinition.Warn):
                    Warn = AlarmDefinition.Warn;
                    break;
                case nameof(AlarmDefinition.GroupGuid):
                    GroupGuid = AlarmDefinition.GroupGuid;
                    break;
                case nameof(AlarmDefinition.Priority):
                    Priority = AlarmDefinition.Priority;
                    break;
                case nameof(AlarmDefinition.AudioWarningType):
                    AudioWarningType = AlarmDefinition.AudioWarningType;
                    break;
                case nameof(AlarmDefinition.PopUp):
                    PopUp = AlarmDefinition.PopUp;
                    break;
                case nameof(AlarmDefinition.RaiseEvent):
                    RaiseEvent = AlarmDefinition.RaiseEvent;
                    break;
                case nameof(AlarmDefinition.RaiseMarker):
                    SetMarker = AlarmDefinition.RaiseMarker;
                    break;
                case nameof(AlarmDefinition.SecondaryCondition):
                    SecondaryCondition.CopyFrom(AlarmDefinition.SecondaryCondition);
                    break;
                case nameof(AlarmDefinition.SuspendOnFirstOccurrence):
                    SuspendOnFirstOccurrence = AlarmDefinition.SuspendOnFirstOccurrence;
                    break;
            }
        }
    }
}
