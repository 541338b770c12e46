using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// Holds the name and the given sequences exactly as passed. A lazy sequence is re-evaluated on
    /// each enumeration.
    /// </summary>
    internal sealed class SubCategory : ISubCategory
    {
        public SubCategory(string name, IEnumerable<ISetting> settings, IEnumerable<IMultiInstanceSetting> multiInstanceSettings)
        {
            Name = name;
            Settings = settings;
            MultiInstanceSettings = multiInstanceSettings;
        }

        public string Name { get; }

        public IEnumerable<ISetting> Settings { get; }

        public IEnumerable<IMultiInstanceSetting> MultiInstanceSettings { get; }
    }
}
