using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// A setting with any number of named instances (recent workbooks, recorders, ...).
    /// </summary>
    public interface IMultiInstanceSetting
    {
        string Name { get; }

        IEnumerable<IInstanceSetting> InstanceSettings { get; }
    }
}
