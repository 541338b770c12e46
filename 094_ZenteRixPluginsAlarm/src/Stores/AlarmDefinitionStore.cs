/*
 * Keeps one list of alarm definitions plus a dictionary that maps each condition's Guid to the
 * definition that owns it, so a change on a condition can be traced back to its definition. Add
 * and AddFromFile share one insert path and differ only in which event they raise. Every accepted
 * definition gets the store's handlers on itself and on both of its conditions. Those handlers
 * re-raise changes as store events, and Remove detaches them again. Store events are raised after
 * the lock is released, so handlers run without holding it.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Plugins.Alarm.Events;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Stores
{
    /// <summary>
    /// Holds the alarm definitions and re-raises their property and condition changes as store
    /// events. Reads and writes of the list are locked, and so are those of the condition lookup
    /// dictionary.
    /// </summary>
    internal sealed class AlarmDefinitionStore:IAlarmDefinitionStore
    {
        /// <summary>
        /// Holds exactly two keys per stored definition: its primary and its secondary condition
        /// Guid. OnConditionPropertyChanged uses it to find the owning definition, and Remove
        /// deletes both keys.
        /// </summary>
        private readonly Dictionary<Guid, AlarmDefinition> alarmConditionToAlarmDefinitions;
        private readonly IList<AlarmDefinition> alarmDefinitions;
        private readonly object alarmDefinitionsLock = new object();

        public AlarmDefinitionStore()
        {
            lock (alarmDefinitionsLock)
            {
                alarmDefinitions = new List<AlarmDefinition>();
            }

            alarmConditionToAlarmDefinitions = new Dictionary<Guid, AlarmDefinition>();
        }
        
        public event EventHandler<AlarmConditionPropertyChangedEventArgs> ConditionChanged;

        public event EventHandler<AlarmDefinition> ElementAdded;

        public event EventHandler<AlarmGroupChangedEventArgs> ElementGroupChanged;

        public event EventHandler<AlarmDefinition> ElementLoaded;

        public event EventHandler<AlarmDefinition> ElementRemoved;

        public event EventHandler<AlarmDefinitionPropertyChangedEventArgs> PropertyChanged;

        /// <summary>
        /// Returns a new array copied under the lock. Callers get a snapshot they can enumerate
        /// while other threads add or remove, and later changes do not show up in it.
        /// </summary>
        public IReadOnlyList<AlarmDefinition> Elements
        {
            get
            {
                lock (alarmDefinitionsLock)
                {
                    var alarmDefinitionArray = new AlarmDefinition[alarmDefinitions.Count];
                    alarmDefinitions.CopyTo(alarmDefinitionArray, 0);
                    return alarmDefinitionArray;
                }
            }
        }

        /// <summary>
        /// Both add paths use the same checks and subscriptions, and only Add raises ElementAdded.
        /// Returns false, with no event, when the definition is rejected.
        /// </summary>
        public bool Add(AlarmDefinition alarmDefinition)
        {
            return OnAdd(alarmDefinition, ElementAdded);
        }

        /// <summary>
        /// Same as Add except that a successful insert raises ElementLoaded instead of
        /// ElementAdded.
        /// </summary>
        public bool AddFromFile(AlarmDefinition alarmDefinition)
        {
            return OnAdd(alarmDefinition, ElementLoaded);
        }

        /// <summary>
        /// Returns false for null or for a definition the list does not contain. Otherwise it drops
        /// the list entry and both condition keys under the lock, detaches the three handlers that
        /// OnAdd attached, and only then raises ElementRemoved.
        /// </summary>
        public bool Remove(AlarmDefinition alarmDefinition)
        {
            if (alarmDefinition == null)
                return false;

            lock (alarmDefinitionsLock)
            {
                if (!alarmDefinitions.Contains(alarmDefinition))
                    return false;

                alarmDefinitions.Remove(alarmDefinition);

                alarmConditionToAlarmDefinitions.Remove(alarmDefinition.PrimaryCondition.Guid);
                alarmConditionToAlarmDefinitions.Remove(alarmDefinition.SecondaryCondition.Guid);
            }

            alarmDefinition.PropertyChanged -= OnAlarmDefinitionPropertyChanged;
            alarmDefinition.PrimaryCondition.PropertyChanged -= OnConditionPropertyChanged;
            alarmDefinition.SecondaryCondition.PropertyChanged -= OnConditionPropertyChanged;

            ElementRemoved?.Invoke(this, alarmDefinition);

            return true;
        }

        /// <summary>
        /// Changes nothing in the store. It only raises ElementGroupChanged, carrying the
        /// definition and the group Guid it had before, for listeners that track group membership.
        /// </summary>
        public void UpdateAlarmDefinitionGroup(AlarmDefinition alarmDefinition, Guid previousGroupId)
        {
            ElementGroupChanged?.Invoke(this, new AlarmGroupChangedEventArgs(alarmDefinition, previousGroupId));
        }

        /// <summary>
        /// Example: definition A with conditions P1 and S1 is stored. Definition B whose primary
        /// condition is also S1 fails the ContainsKey check, so the method returns false, nothing
        /// is added and no event fires.
        /// </summary>
        private bool OnAdd(AlarmDefinition alarmDefinition, EventHandler<AlarmDefinition> notifyAdd)
        {
            if (alarmDefinition == null)
                return false;

            lock (alarmDefinitionsLock)
            {
                if (alarmDefinitions.Contains(alarmDefinition))
                    return false;

                // A definition is rejected before anything is added if either condition Guid is
                // already a key, or if its primary and secondary conditions share a Guid.
                var primaryGuid = alarmDefinition.PrimaryCondition.Guid;
                var secondaryGuid = alarmDefinition.SecondaryCondition.Guid;
                if (primaryGuid == secondaryGuid
                    || alarmConditionToAlarmDefinitions.ContainsKey(primaryGuid)
                    || alarmConditionToAlarmDefinitions.ContainsKey(secondaryGuid))
                    return false;

                alarmDefinitions.Add(alarmDefinition);

                alarmConditionToAlarmDefinitions.Add(primaryGuid, alarmDefinition);
                alarmConditionToAlarmDefinitions.Add(secondaryGuid, alarmDefinition);
            }

            // Subscribing happens after the lock is released and before the notify event, so
            // handlers of ElementAdded or ElementLoaded already see change forwarding in place.
            alarmDefinition.PropertyChanged += OnAlarmDefinitionPropertyChanged;
            alarmDefinition.PrimaryCondition.PropertyChanged += OnConditionPropertyChanged;
            alarmDefinition.SecondaryCondition.PropertyChanged += OnConditionPropertyChanged;

            notifyAdd?.Invoke(this, alarmDefinition);

            return true;
        }

        /// <summary>
        /// The cast holds because this handler is attached only to AlarmDefinition instances in
        /// OnAdd.
        /// </summary>
        private void OnAlarmDefinitionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new AlarmDefinitionPropertyChangedEventArgs((AlarmDefinition)sender,e.PropertyName));
        }

        /// <summary>
        /// Looks up the owning definition under the lock. A sender that is not an AlarmCondition is
        /// ignored, and so is a condition whose Guid is no longer a key, such as one that Remove
        /// has already dropped.
        /// </summary>
        private void OnConditionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is AlarmCondition alarmCondition))
                return;

            AlarmDefinition alarmDefinition;
            lock (alarmDefinitionsLock)
            {
                alarmDefinition = alarmConditionToAlarmDefinitions.TryGetValue(alarmCondition.Guid, out var foundAlarmDefinition) ? foundAlarmDefinition : null;
            }
            if (alarmDefinition == null)
                return;

            ConditionChanged?.Invoke(this, new AlarmConditionPropertyChangedEventArgs(alarmDefinition, alarmCondition, e.PropertyName));
        }
    }

    /// <summary>
    /// Payload of ConditionChanged: the owning definition, the condition that changed and the name
    /// of the changed property.
    /// </summary>
    internal sealed class AlarmConditionPropertyChangedEventArgs
    {
        public readonly AlarmCondition AlarmCondition;
        public readonly AlarmDefinition AlarmDefinition;
        public readonly string PropertyName;

        public AlarmConditionPropertyChangedEventArgs(AlarmDefinition alarmDefinition, AlarmCondition alarmCondition, string propertyName)
        {
            AlarmDefinition = alarmDefinition;
            AlarmCondition = alarmCondition;
            PropertyName = propertyName;
        }
    }

    /// <summary>
    /// Payload of PropertyChanged: the definition that changed and the property name from its own
    /// change event.
    /// </summary>
    internal sealed class AlarmDefinitionPropertyChangedEventArgs
    {
        public readonly AlarmDefinition AlarmDefinition;
        public readonly string PropertyName;

        public AlarmDefinitionPropertyChangedEventArgs(AlarmDefinition alarmDefinition, string propertyName)
        {
            AlarmDefinition = alarmDefinition;
            PropertyName = propertyName;
        }
    }
}
