using System;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A group of pages shown in one window; the primary group is the main window's.
    /// </summary>
    public sealed class PageGroup : ModelBase
    {
        public Guid UniqueId { get; set; } = Guid.NewGuid();


        public bool IsPrimary { get; set; }
    }
}
