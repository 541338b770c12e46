namespace ZenteRix.Api.Core
{
    public sealed class ScopeIdentity : IScopeIdentity
    {
        public ScopeIdentity(string identity)
        {
            Identity = identity;
        }

        /// <summary>
        /// The same item under another parent.
        /// </summary>
        public ScopeIdentity(IScopeIdentity scopeIdentity, string parentIdentity)
        {
            // Identity, type name and cloned identity are copied from the source, and only the
            // parent changes.
            Identity = scopeIdentity.Identity;
            TypeName = scopeIdentity.TypeName;
            ParentIdentity = parentIdentity;
            ClonedIdentity = scopeIdentity.ClonedIdentity;
        }

        /// <summary>
        /// Identity is fixed once constructed. The other properties stay settable.
        /// </summary>
        public string Identity { get; }

        public string ParentIdentity { get; set; }

        public string TypeName { get; set; }

        public string ClonedIdentity { get; set; }

        /// <summary>
        /// This gives the identity alone, so the same item under two parents prints alike.
        /// </summary>
        public override string ToString() => Identity;
    }
}
