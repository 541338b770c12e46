/*
 * Holds one group of alarm definitions, the group's evaluation flags and a fixed bank of 22
 * numbered sets, and reports changes through events. Property setters raise PropertyChanged only
 * when the value really changes. Each GroupSet's own PropertyChanged is forwarded as
 * GroupSetPropertyChanged, carrying this group and the set that changed. Adding and removing
 * definitions change a private list under a lock, then raise AlarmDefinitionAdded or
 * AlarmDefinitionRemoved after the lock is released. Set numbers are 1-based throughout and map to
 * list index number minus one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class AlarmGroup : INotifyPropertyChanged
    {
        private AlarmSourceType alarmSource;
        /// <summary>
        /// Nullable, so null is stored as its own value and a change to or from null raises
        /// PropertyChanged; the constructor starts all three flags at true.
        /// </summary>
        private bool? evaluateForLive;
        private bool? evaluateForManual;
        private bool? evaluateForLoadSession;
        private string name;

        public event EventHandler<AlarmDefinition> AlarmDefinitionAdded;
        public event EventHandler<AlarmDefinition> AlarmDefinitionRemoved;
        public event EventHandler<GroupSetPropertyChangedEventArgs> GroupSetPropertyChanged;

        public AlarmSourceType AlarmSource
        {
            get => this.alarmSource;
            set
            {
                if (this.alarmSource == value) return;

                this.alarmSource = value;
                this.OnPropertyChanged();
            }
        }

        public bool? EvaluateForLive
        {
            get => this.evaluateForLive;
            set
            {
                if (this.evaluateForLive == value) return;
                this.evaluateForLive = value;
                this.OnPropertyChanged();
            }
        }

        public bool? EvaluateForManual
        {
            get => this.evaluateForManual;
            set
            {
                if (this.evaluateForManual == value) return;
                this.evaluateForManual = value;
                this.OnPropertyChanged();
            }
        }

        public bool? EvaluateForLoadSession
        {
            get => this.evaluateForLoadSession;
            set
            {
                if (this.evaluateForLoadSession == value) return;
                this.evaluateForLoadSession = value;
                this.OnPropertyChanged();
            }
        }

        public Guid Guid { get; }

        public string Name
        {
            get => this.name;
            set
            {
                if (this.name == value) return;

                this.name = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Live read-only view over alarmDefinitions, so callers see later adds and removes but
        /// cannot change the list through it.
        /// </summary>
        public readonly IReadOnlyList<AlarmDefinition> AlarmDefinitions;
        private readonly List<AlarmDefinition> alarmDefinitions;
        /// <summary>
        /// Guards only the add and remove on alarmDefinitions; the GroupGuid stamp and the events
        /// happen after it is released.
        /// </summary>
        private readonly object alarmDefinitionsLock = new object();

        public readonly IReadOnlyList<GroupSet> GroupSets;

        /// <summary>
        /// Number of sets every group owns; IsSetEnabled and ToggleSet accept set numbers 1 through
        /// this value.
        /// </summary>
        private const int GroupSetCount = 22;

        public AlarmGroup()
        {
            this.alarmDefinitions = new List<AlarmDefinition>();
            this.AlarmDefinitions = this.alarmDefinitions.AsReadOnly();
            this.evaluateForLive = true;
            this.evaluateForManual = true;
            this.evaluateForLoadSession = true;

            // Gives each group a fresh identity; the internal constructor overwrites it after this
            // constructor has run.
            this.Guid = Guid.NewGuid();

            this.GroupSets = CreateNewGroupSetList();

            // Subscribes to every set, so a change to any set's Enabled flag surfaces as
            // GroupSetPropertyChanged.
            foreach (var groupSet in this.GroupSets)
            {
                groupSet.PropertyChanged += this.OnGroupSetPropertyChanged;
            }
        }

        private void OnGroupSetPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The cast to GroupSet holds because the only subscriptions made here are to this
            // group's own sets.
            this.GroupSetPropertyChanged?.Invoke(this, new GroupSetPropertyChangedEventArgs(this, (GroupSet)sender, propertyChangedEventArgs.PropertyName));
        }

        /// <summary>
        /// Runs the default constructor first, which builds the lists, default flags and sets, and
        /// then replaces its random Guid with the given one.
        /// </summary>
        internal AlarmGroup(Guid groupGuid)
            : this()
        {
            this.Guid = groupGuid;
        }

        /// <summary>
        /// Returns false for null or for a definition the list already contains by its Equals.
        /// Otherwise it appends the definition, stamps its GroupGuid with this group's Guid, raises
        /// AlarmDefinitionAdded and returns true.
        /// </summary>
        public bool AddAlarmDefinition(AlarmDefinition alarmDefinition)
        {
            if (alarmDefinition is null) return false;

            lock (this.alarmDefinitionsLock)
            {
                if (this.alarmDefinitions.Contains(alarmDefinition)) return false;

                this.alarmDefinitions.Add(alarmDefinition);
            }

            alarmDefinition.GroupGuid = this.Guid;

            this.AlarmDefinitionAdded?.Invoke(this, alarmDefinition);
            
            return true;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for numbers outside 1..22, unlike ToggleSet, which
        /// ignores them; set 1 reads GroupSets[0] and set 22 reads GroupSets[21].
        /// </summary>
        public bool IsSetEnabled(int setNumber)
        {
            if (setNumber < 1) throw new ArgumentOutOfRangeException(nameof(setNumber));
            if (setNumber > GroupSetCount) throw new ArgumentOutOfRangeException(nameof(setNumber));

            return this.GroupSets[setNumber - 1].Enabled;
        }

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true and raises AlarmDefinitionRemoved only when the definition was in the list;
        /// null or an absent definition returns false with no event.
        /// </summary>
        public bool RemoveAlarmDefinition(AlarmDefinition alarmDefinition)
        {
            bool removed;

            if (alarmDefinition is null) return false;

            lock (this.alarmDefinitionsLock)
            {
                removed = this.alarmDefinitions.Remove(alarmDefinition);
            }

            if (removed)
            {
                this.AlarmDefinitionRemoved?.Invoke(this, alarmDefinition);
            }

            return removed;
        }

        /// <summary>
        /// Out-of-range numbers are ignored without error. In range, the set raises PropertyChanged
        /// only if Enabled actually changes, and that change then comes back out as
        /// GroupSetPropertyChanged.
        /// </summary>
        public void ToggleSet(int setNumber, bool isEnabled)
        {
            if (setNumber < 1) return;
            if (setNumber > GroupSetCount) return;

            this.GroupSets[setNumber - 1].Enabled = isEnabled;
        }

        /// <summary>
        /// Builds sets numbered 1 to 22 in order, so each set's list index is always its number
        /// minus one.
        /// </summary>
        private static IReadOnlyList<GroupSet> CreateNewGroupSetList()
        {
            var groupSets = new List<GroupSet>(GroupSetCount);

            for (var i = 1; i <= GroupSetCount; i++)
            {
                groupSets.Add(new GroupSet(i));
            }

            return groupSets.AsReadOnly();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
