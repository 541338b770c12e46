using System;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// A plug-in that initialises only when the licence service validates its licence option: without
    /// it, Initialise throws before the plug-in registers anything, and the plug-in manager leaves the
    /// plug-in out.
    /// </summary>
    public abstract class AtlasLicencedPluginBase : AtlasAssemblyPluginBase
    {
        private readonly ILicenceService licenceService;

        protected AtlasLicencedPluginBase(IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider,
            ILicenceService licenceService, string licenceOption)
            : base(pluginVersion, assemblyInfoProvider)
        {
            this.licenceService = licenceService;
            LicenceOption = licenceOption;
        }

        public string LicenceOption { get; }

        public override void Initialise()
        {
            if (!licenceService.ValidateLicenceOption(LicenceOption))
            {
                throw new UnauthorizedAccessException($"The licence does not include the option '{LicenceOption}'.");
            }

            base.Initialise();
        }
    }
}
