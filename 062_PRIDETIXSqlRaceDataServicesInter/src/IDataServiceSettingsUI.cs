using PRIDETIX.SqlRace.UI;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

/// <summary>
/// Settings page of a data service, exported through DataServiceUIAttribute and matched to its
/// service by the Name in the export metadata. The data service manager shows these pages as the
/// sections of its "Data Services" settings dialog.
/// </summary>
public interface IDataServiceSettingsUI : ISettingsUI
{
}
