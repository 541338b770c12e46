namespace ZenteRix.Api.Extensions
{
    /// <summary>
    /// How long an exported type's instances live in the container.
    /// </summary>
    public enum Lifetime
    {
        /// <summary>
        /// A new instance for each dependency.
        /// </summary>
        InstancePerDependency
    }
}
