namespace PRIDETIX.SqlRace.DataServices.Interfaces;

/// <summary>
/// Settings page of a data service, exported through DataServiceUIAttribute and matched to its
/// service by the Name in the export metadata.
/// </summary>
public interface IDataServiceSettingsUI
{
}
