namespace ZenteRix.Api.Filter
{
    /// <summary>
    /// A value of a session property: the property (group) name and the value.
    /// </summary>
    public class ItemInfoAttribute
    {
        public ItemInfoAttribute(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
