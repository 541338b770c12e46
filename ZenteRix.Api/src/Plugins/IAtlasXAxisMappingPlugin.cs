using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// A plug-in that brings x-axis mapping types; the plug-in manager hands it the register once it is initialised.
    /// </summary>
    public interface IAtlasXAxisMappingPlugin : IAtlasPlugin
    {
        void RegisterXAxisMapping(IXAxisMappingRegister xAxisMappingRegister);
    }
}
