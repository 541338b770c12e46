using System;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// Describes a display's view model: the resource keys of its tooltip and title, its icon paths, the version it
    /// came with, the licence option it belongs to and what it needs to reach. It only describes; licences are
    /// decided by the licence service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class AtlasDisplayViewModelDescriptorAttribute : Attribute
    {
        public AtlasDisplayViewModelDescriptorAttribute(string tooltipTextKey, string titleKey, string iconPaths, string version,
            string licenceOption, ConnectivityRequirement connectivityRequirement)
        {
        }
    }
}
