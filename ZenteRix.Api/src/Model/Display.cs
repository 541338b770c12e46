using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A display of a page; a floating container holds further displays.
    /// </summary>
    public sealed class Display : DisplayContainer
    {
        /// <summary>
        /// The display's identifier in the automation API (a copy gets a new one).
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();

        public string DisplayType { get; set; }

        public int CompositeSessionContainerSetNumber { get; set; }

        public bool IsLockedToCurrentAssociation { get; set; }

        /// <summary>
        /// Whether the display is the selected (active) one.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// A copy under new identities (this display's and its displays'), with the given parent.
        /// </summary>
        public Display Clone(string parentIdentity)
        {
            var clone = new Display
            {
                Identity = Guid.NewGuid().ToString("N"),
                ParentIdentity = parentIdentity,
                Title = Title,
                SerializedLayout = SerializedLayout,
                DisplayType = DisplayType,
                CompositeSessionContainerSetNumber = CompositeSessionContainerSetNumber,
                IsLockedToCurrentAssociation = IsLockedToCurrentAssociation
            };
            CopyValuesTo(clone);
            clone.Displays = Displays.Select(d => d.Clone(clone.Identity)).ToList();
            return clone;
        }
    }
}
