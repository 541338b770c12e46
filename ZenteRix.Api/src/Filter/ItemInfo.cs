using System.Collections.Generic;

namespace ZenteRix.Api.Filter
{
    /// <summary>
    /// A named source of filter values and its values (<see cref="ItemInfoAttribute"/>).
    /// </summary>
    public class ItemInfo
    {
        public ItemInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<ItemInfoAttribute> Attributes { get; } = new List<ItemInfoAttribute>();
    }
}
