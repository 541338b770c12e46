/*
 * Exposes two registry path strings, one for licensing and one for the manufacturer root.
 */
using PRIDETIX.SqlRace.Common.IoC;

namespace PRIDETIX.SqlRace.Common
{
	internal interface ISqlRaceRegistryInfo
	{
		string LicencingRegistry { get; }
		string ManufacturerRootPath { get; }
	}
}
