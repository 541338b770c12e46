using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// One instance of a multi-instance setting, named by the instance, with its key/value details.
    /// </summary>
    public interface IInstanceSetting
    {
        string Name { get; }

        IEnumerable<KeyValuePair<string, string>> Details { get; }
    }
}
