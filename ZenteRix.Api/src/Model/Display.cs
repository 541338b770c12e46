using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A display of a page; a floating container holds further displays.
    /// </summary>
    public sealed class Display : ModelBase
    {
        public string Identity { get; set; }

        public string ParentIdentity { get; set; }

        public string Title { get; set; }

        public string SerializedLayout { get; set; }

        public List<Display> Displays { get; set; } = new List<Display>();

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
                SerializedLayout = SerializedLayout
            };
            CopyValuesTo(clone);
            clone.Displays = Displays.Select(d => d.Clone(clone.Identity)).ToList();
            return clone;
        }
    }
}
