using System;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// A plug-in of the program: registered by its assembly's Autofac module and initialised by the
    /// plug-in manager when the program starts.
    /// </summary>
    public interface IAtlasPlugin
    {
        Guid Identifier { get; }

        string Name { get; }

        string DisplayName { get; }

        string AssemblyVersion { get; }

        string AssemblyFileVersion { get; }

        void Initialise();
    }
}
