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

        /// <summary>
        /// The name of the value that holds the identity of the display a copy was made from.
        /// </summary>
        public const string ClonedIdentityName = "ClonedIdentity";

        public string DisplayType { get; set; }

        public int CompositeSessionContainerSetNumber { get; set; }

        public bool IsLockedToCurrentAssociation { get; set; }

        /// <summary>
        /// The display is the active one (<see cref="DisplayContainer.IsSelected"/>).
        /// </summary>
        public bool IsActive => IsSelected;

        /// <summary>
        /// The models of the parameter sets the display shows, in order.
        /// </summary>
        public List<ParameterSetModel> ParameterSets { get; set; } = new List<ParameterSetModel>();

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
            // The copy keeps the settings (event filters, ...) stored under the original's identity.
            clone.SetValue(ClonedIdentityName, Identity);
            clone.Displays = Displays.Select(d => d.Clone(clone.Identity)).ToList();
            return clone;
        }
    }
}
