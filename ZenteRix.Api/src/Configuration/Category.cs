using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    internal sealed class Category : ICategory
    {
        public Category(string name, IEnumerable<ISubCategory> subCategories)
        {
            Name = name;
            SubCategories = subCategories;
        }

        public string Name { get; }

        public IEnumerable<ISubCategory> SubCategories { get; }
    }
}
