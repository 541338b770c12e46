namespace ZenteRix.Api.Filter
{
    /// <summary>
    /// One value of a filter group (a value of the session property the group is named after) and whether the user
    /// ticked it.
    /// </summary>
    public class FilterItem
    {
        public FilterItem(string groupName, object name, bool selected = false)
        {
            GroupName = groupName;
            Name = name;
            Selected = selected;
        }

        public string GroupName { get; }

        /// <summary>
        /// The value (text, number, time, state).
        /// </summary>
        public object Name { get; }

        public bool Selected { get; set; }
    }
}
