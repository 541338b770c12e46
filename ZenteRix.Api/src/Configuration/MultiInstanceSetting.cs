using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    internal sealed class MultiInstanceSetting : IMultiInstanceSetting
    {
        public MultiInstanceSetting(string name, IEnumerable<IInstanceSetting> instanceSettings)
        {
            Name = name;
            InstanceSettings = instanceSettings;
        }

        public string Name { get; }

        public IEnumerable<IInstanceSetting> InstanceSettings { get; }
    }
}
