using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// A named sub-category holding single-value settings and settings with several named
    /// instances.
    /// </summary>
    public interface ISubCategory
    {
        string Name { get; }

        IEnumerable<ISetting> Settings { get; }

        IEnumerable<IMultiInstanceSetting> MultiInstanceSettings { get; }
    }
}
