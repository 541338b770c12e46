/*
 * Plugin entry point that reports a fixed identifier and, once initialised, its name. It registers
 * DistanceModeMapping as an x-axis mapping type under the mapping's own identifier and class name,
 * so the host can create that mapping. The plugin's identifier differs from the mapping's
 * identifier.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Plugins;

namespace ZenteRix.Plugins.DistanceModeMapping;

internal sealed class Plugin : AtlasPluginBase, IAtlasXAxisMappingPlugin
{
    private static readonly Guid UniqueId = new Guid("FE275C28-BDC5-4680-BF05-1870CCE3256E");

    public Plugin(
        IPluginVersion pluginVersion,
        IAssemblyInfoProvider assemblyInfoProvider)
        : base(pluginVersion, assemblyInfoProvider)
    {
    }

    public override Guid Identifier => UniqueId;

    /// <summary>
    /// Name and DisplayName stay null until Initialise runs.
    /// </summary>
    public override string Name { get; protected set; }

    public override string DisplayName { get; protected set; }

    public override void Initialise()
    {
        this.Name = "Distance Mode Mapping Plugin";
        this.DisplayName = "Distance Mode Mapping Plugin";
    }

    public void RegisterXAxisMapping(IXAxisMappingRegister xAxisMappingRegister)
    {
        xAxisMappingRegister.RegisterXAxisMappingType<DistanceModeMapping>(DistanceModeMapping.UniqueId, nameof(DistanceModeMapping));
    }
}
