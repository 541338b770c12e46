/*
 * Contract for reading and writing session browser settings, mostly through matched getter and
 * setter pairs. These cover the auto-refresh interval and switch, filter limit, session query
 * limit and recorder location. They also cover pinned sessions, the selected data source tab,
 * associate loading, filter and folder favourite state, and per-column details. Three events carry
 * old and new values in ValueChangedEventArgs when the auto-refresh interval, the auto-refresh
 * switch or the filter limit changes. RegisterDefaultSettings and SaveChanges take no arguments.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Plugins.SessionBrowser.Controllers.Filter;
using ZenteRix.Plugins.SessionBrowser.Controllers.Folder;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    public interface ISessionBrowserConfigurationService
    {
        event EventHandler<ValueChangedEventArgs<TimeSpan>> AutoRefreshIntervalChanged;

        event EventHandler<ValueChangedEventArgs<bool>> ShouldAutoRefreshChanged;

        event EventHandler<ValueChangedEventArgs<int>> FilterLimitChanged;

        /// <summary>
        /// A pinned session is added with both its SessionKey and an identifier string, but
        /// RemovePinnedSession takes only the identifier.
        /// </summary>
        void AddPinnedSession(SessionKey sessionKey, string identifier);

        TimeSpan GetAutoRefreshInterval();

        /// <summary>
        /// Column detail settings come back as a string-to-string dictionary for one column name,
        /// and WriteColumnDetailSetting stores one named setting for one column.
        /// </summary>
        IDictionary<string, string> GetColumnDetailSettings(string columnName);

        IEnumerable<string> GetColumnInstanceNames();

        FilterControllerRationalState GetFilterConfiguration();

        FolderFavouriteControllerSerializedState GetFolderFavouriteControllerSerializedState();

        bool GetLoadAssociates();

        bool GetPinLiveSessionEnabled();

        IDictionary<string, string> GetPinnedSessionDetails(string pinnedSessionSummary);

        IEnumerable<string> GetPinnedSessionSummaries();

        string GetRecorderLocation();

        IEnumerable<string> GetSelectedDataSourcesForSetting(string settingName);

        int GetSelectedDataSourceTabIndex();

        int GetSessionQueryLimit();

        bool GetShouldAutoRefresh();

        int GetFilterLimit();

        void RegisterDefaultSettings();

        void RemovePinnedSession(string identifier);

        void SaveChanges();

        void SetAutoRefreshInterval(TimeSpan timeSpan);

        void SetDataSourceForSetting(string settingName, IEnumerable<string> settingValues);

        void SetFilterConfiguration(FilterControllerRationalState state);

        void SetSessionQueryLimit(int limit);

        void SetFolderFavouriteControllerSerializedState(FolderFavouriteControllerSerializedState state);

        void SetLoadAssociates(bool loadAssociates);

        void SetPinLiveSessionsEnabled(bool enabled);

        void SetRecorderLocation(string recorderLocation);

        void SetSelectedDataSourceTabIndex(int selectedIndex);

        void SetShouldAutoRefresh(bool shouldAutoRefresh);

        void SetFilterLimit(int limit);

        void WriteColumnDetailSetting(string settingName, string columnName, string value);

        void WriteSelectedDataSourceTabIndex(int index);
    }
}
