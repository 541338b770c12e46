using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// One named instance of a multi-instance setting. Details holds its key/value pairs and is
    /// stored as passed, not copied.
    /// </summary>
    internal sealed class InstanceSetting : IInstanceSetting
    {
        public InstanceSetting(string name, IEnumerable<KeyValuePair<string, string>> details)
        {
            Name = name;
            Details = details;
        }

        public string Name { get; }

        public IEnumerable<KeyValuePair<string, string>> Details { get; }
    }
}
