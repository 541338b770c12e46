using ComponentModelExport = System.ComponentModel.Composition.ExportAttribute;
using IOC = PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Framework.Adapters;

/// <summary>
/// Keeps no instance of its own: every read of the export asks the service locator again.
/// </summary>
internal class SettingsStoreAdapter
{
	/// <summary>
	/// Controls the exporting/importing (depending if this part is a consumer or not) of <see cref="Common.ConfigurationStore.ISettingsStore"/> instance(s).
	/// </summary>
	/// <remarks>
	/// This parts imports data from a consumer perspective or exports data from a provider perspective.
	/// </remarks>
	[ComponentModelExport]
	public Common.ConfigurationStore.ISettingsStore SettingsStore => IOC.ServiceLocator.GetInstance<Common.ConfigurationStore.ISettingsStore>();
}
