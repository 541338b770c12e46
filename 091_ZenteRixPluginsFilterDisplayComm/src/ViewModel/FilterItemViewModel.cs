/*
 * Holds one filter entry's checked state as IsNotFiltered, raising a property change notification
 * and IsNotFilteredChanged whenever the value changes, so an owning group can keep its count of
 * checked items. The item tracks referencing sessions in a set, and SyncToFilter derives its state
 * from a set of filtered-out identifiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.FilterDisplay.Common.Interfaces;

namespace ZenteRix.Plugins.FilterDisplay.Common.ViewModel
{
    public class FilterItemViewModel : ViewModelBase, IFilterItemViewModel
    {
        private bool isNotFiltered;
        private readonly string filterItemId;
        /// <summary>
        /// A set, so adding the same session twice keeps one entry and removing an absent one does
        /// nothing.
        /// </summary>
        private readonly HashSet<CompositeSessionIdentifier> sessionsReferencing = new HashSet<CompositeSessionIdentifier>();

        public FilterItemViewModel(string filterItemName, string filterItemId, EventPriority priority, bool isNotFiltered, CompositeSessionIdentifier compositeSessionId)
        {
            FilterItemName = filterItemName;
            Priority = priority;
            // Set through the property, but no handler can be attached yet, so the initial state
            // raises no IsNotFilteredChanged event.
            IsNotFiltered = isNotFiltered;
            this.filterItemId = filterItemId;
            sessionsReferencing.Add(compositeSessionId);
        }

        public event EventHandler<IsNotFilteredChangedEventArgs> IsNotFilteredChanged;

        public string FilterItemName { get; }

        public bool IsNotFiltered
        {
            get
            {
                return isNotFiltered;
            }
            set
            {
                // Unchanged values return early, so handlers only see real transitions and a group
                // counting them never counts one twice.
                if (IsNotFiltered == value)
                {
                    return;
                }
                isNotFiltered = value;
                NotifyPropertyChanged();
                var args = new IsNotFilteredChangedEventArgs(IsNotFiltered);
                IsNotFilteredChanged?.Invoke(this, args);
            }
        }

        public EventPriority Priority { get; }

        public IReadOnlyCollection<CompositeSessionIdentifier> References => sessionsReferencing;

        public void AddReference(CompositeSessionIdentifier compositeSessionId)
        {
            sessionsReferencing.Add(compositeSessionId);
        }

        public void RemoveReference(CompositeSessionIdentifier compositeSessionId)
        {
            sessionsReferencing.Remove(compositeSessionId);
        }

        public void SetChecked(bool isChecked)
        {
            IsNotFiltered = isChecked;
        }

        public void SyncToFilter(ISet<string> eventFilter)
        {
            // A null set means nothing is filtered, so the item is shown; otherwise it is shown
            // only when its id is absent. Example: set {A} and id A gives false.
            IsNotFiltered = (eventFilter == null) || !eventFilter.Contains(filterItemId);
        }
    }
}
