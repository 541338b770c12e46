using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Base of the items a session persists: the item's own database id and the id of the session
    /// it belongs to.
    /// </summary>
    [Serializable]
    public abstract class EntityBase
    {
        public int Id { get; set; }

        public int SessionId { get; set; }
    }
}
