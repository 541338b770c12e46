using System.Collections.Generic;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Events;
using ZenteRix.Plugins.FilterDisplay.Common.ViewModel;

namespace ZenteRix.Plugins.FilterDisplay.Common.Interfaces
{
    public interface IFilterItemViewModel
    {
        /// <summary>
        /// Raised only when IsNotFiltered actually changes value.
        /// </summary>
        event System.EventHandler<IsNotFilteredChangedEventArgs> IsNotFilteredChanged;

        /// <summary>
        /// The display name for this item.
        /// </summary>
        string FilterItemName { get; }

        /// <summary>
        /// True if this event type should be shown in filters, false otherwise.
        /// </summary>
        bool IsNotFiltered { get; set; }

        /// <summary>
        /// Read-only property exposing Event Priority.
        /// </summary>
        EventPriority Priority { get; }

        /// <summary>
        /// A set of <see cref="CompositeSessionIdentifier"/> that references this filter.
        /// </summary>
        IReadOnlyCollection<CompositeSessionIdentifier> References { get; }

        /// <summary>
        /// Add a session id to the references for this filter.
        /// </summary>
        void AddReference(CompositeSessionIdentifier compositeSessionId);

        /// <summary>
        /// Remove a session id from the references for this filter.
        /// </summary>
        void RemoveReference(CompositeSessionIdentifier compositeSessionId);

        /// <summary>
        /// Sets the <see cref="IsNotFiltered"/>.
        /// </summary>
        void SetChecked(bool isChecked);

        /// <summary>
        /// Will set the IsNotFiltered flag against the filters supplied.
        /// </summary>
        void SyncToFilter(ISet<string> eventFilter);
    }
}
