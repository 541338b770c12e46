namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A group of a session's parameters.
    /// </summary>
    public interface IParameterGroup
    {
        string Identifier { get; }

        /// <summary>
        /// The id of the application group; null for a group that is not an application group.
        /// </summary>
        int? ApplicationGroupId { get; }
    }
}
