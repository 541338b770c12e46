using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// A named settings category and the sub-categories it holds.
    /// </summary>
    public interface ICategory
    {
        string Name { get; }

        IEnumerable<ISubCategory> SubCategories { get; }
    }
}
