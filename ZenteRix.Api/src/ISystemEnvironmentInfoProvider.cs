using System.Collections.Generic;

namespace ZenteRix.Api
{
    public interface ISystemEnvironmentInfoProvider
    {
        IReadOnlyList<string> CommandLineArgs { get; }
    }
}
