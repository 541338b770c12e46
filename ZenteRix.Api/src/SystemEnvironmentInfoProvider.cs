using System;
using System.Collections.Generic;

namespace ZenteRix.Api
{
    public sealed class SystemEnvironmentInfoProvider : ISystemEnvironmentInfoProvider
    {
        public IReadOnlyList<string> CommandLineArgs => Environment.GetCommandLineArgs();
    }
}
