using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A page of a workbook: its tab, its layout and its displays, and the set it shows.
    /// </summary>
    public sealed class Page : DisplayContainer
    {
        public Guid Guid { get; set; } = Guid.NewGuid();

        public bool IsSelected { get; set; }

        public bool IsVisible { get; set; }

        public bool IsPinned { get; set; }

        /// <summary>
        /// The page's position among the workbook's pages in the main dock site.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// The tab colour as <see cref="Core.AtlasColor"/> text; null for the default colour.
        /// </summary>
        public string TabColour { get; set; }

        public int CompositeSessionContainerSetNumber { get; set; }

        /// <summary>
        /// Whether the page stays with its set when the displays' association changes.
        /// </summary>
        public bool IsLockedToCurrentAssociation { get; set; }

        /// <summary>
        /// A page can be shown when it has an identity and a title.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(Identity) && Title != null;

        /// <summary>
        /// A copy of the page under new identities (the page's and its displays'), with the given parent.
        /// </summary>
        public Page Clone(string parentIdentity)
        {
            var clone = new Page
            {
                Identity = Guid.NewGuid().ToString("N"),
                ParentIdentity = parentIdentity,
                Title = Title,
                IsPinned = IsPinned,
                IsVisible = IsVisible,
                TabColour = TabColour,
                SerializedLayout = SerializedLayout,
                CompositeSessionContainerSetNumber = CompositeSessionContainerSetNumber,
                IsLockedToCurrentAssociation = IsLockedToCurrentAssociation
            };
            CopyValuesTo(clone);
            clone.Displays = Displays.Select(d => d.Clone(clone.Identity)).ToList();
            return clone;
        }
    }
}
