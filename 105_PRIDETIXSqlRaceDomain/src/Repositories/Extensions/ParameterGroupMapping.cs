namespace PRIDETIX.SqlRace.Domain.Repositories.Extensions
{
    /// <summary>
    /// One parameter group placed in its application group's tree: the group, the identifier of
    /// its parent group (null at the top) and its depth (0 at the top).
    /// </summary>
    internal class ParameterGroupMapping
    {
        public ParameterGroupMapping(ParameterGroup parameterGroup, string parentName, int depth)
        {
            ParameterGroup = parameterGroup;
            ParentName = parentName;
            Depth = depth;
        }

        public ParameterGroup ParameterGroup { get; }

        public string ParentName { get; }

        public int Depth { get; }
    }
}
