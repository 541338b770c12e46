using System;
using System.ComponentModel;

namespace ZenteRix.Plugins.EventDisplay.Models
{
    /// <summary>
    /// Serializable so sort settings can be stored and restored as a unit.
    /// </summary>
    [Serializable]
    class EventSortDescription
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public EventSortDescription()
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="ListSortDirection"/> (ascending or descending) of the sort.
        /// </summary>
        public ListSortDirection Direction { get; set; }

        /// <summary>
        /// Gets or sets whether the sort is sealed.
        /// </summary>
        public bool IsSealed { get; set; }

        /// <summary>
        /// Gets or sets the name of the property to sort by.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the sort title.
        /// </summary>
        public string Title { get; set; }
    }
}
