/*
 * Keeps a recent-workbooks list in the configuration service. Each workbook file name has its own
 * instance under the recent-workbooks setting, holding an identifier, file name, file path and
 * date-added ticks. InitialiseRecentWorkbooks must run first, because it loads the maximum count
 * that both eviction in AddRecentWorkbookToConfig and trimming in GetRecentWorkbookList compare
 * against. GetRecentWorkbookList reads every instance back into items sorted oldest first,
 * converting each stored string with GetRecentWorkbookSettingValue. Adding a workbook either
 * refreshes the time of an existing entry or evicts the oldest entry when the list is full, then
 * writes the four values and the last-opened path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Properties;

namespace ZenteRix.Host.Controllers;

internal sealed class RecentWorkbookController : IRecentWorkbookController
{
    /// <summary>
    /// Registered as the default for the maximum-count setting, so 15 entries is the cap when no
    /// value is stored.
    /// </summary>
    private const int DefaultRecentWorkbookCount = 15;
    private const string LastOpenedWorkbookSetting = "Last Opened Workbook";

    private readonly IConfigurationService configurationService;
    private readonly ILogger logger;
    private readonly IMenuRegistry menuRegistry;
    private string lastOpenedWorkbook;
    /// <summary>
    /// Zero until InitialiseRecentWorkbooks reads it from configuration; it is the cap used by
    /// eviction here and by trimming in GetRecentWorkbookList.
    /// </summary>
    private int recentWorkbookMaxCount;

    public RecentWorkbookController(IConfigurationService configurationService, ILogger logger, IMenuRegistry menuRegistry)
    {
        this.configurationService = configurationService;
        this.logger = logger;
        this.menuRegistry = menuRegistry;
    }

    /// <summary>
    /// Returns true only when a new entry was written. It returns false for a null workbook and for
    /// a path already listed, though a listed path still updates the last-opened path and the
    /// entry's time.
    /// </summary>
    public bool AddRecentWorkbookToConfig(Workbook workbook)
    {
        if (workbook == null)
        {
            return false;
        }

        var recentWorkbookItems = GetRecentWorkbookList();

        // Paths are compared ignoring letter case, so two paths that differ only in case count as
        // the same entry.
        if (recentWorkbookItems.Count(w => w.FilePath.Equals(workbook.FilePath, StringComparison.OrdinalIgnoreCase)) > 0)
        {
            logger.Trace("Workbook path '{0}' already in recent workbooks list.", workbook.FilePath);

            configurationService.WriteValue(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook, LastOpenedWorkbookSetting, workbook.FilePath);
            // The time is refreshed on the instance named by the file name, while the duplicate
            // test above compares full paths.
            UpdateWorkbookTime(workbook.Filename);

            return false;
        }

        // Eviction happens before the new entry is written. With a cap of 15 and 15 stored
        // entries, the oldest is removed and the new one brings the count back to 15.
        if (recentWorkbookItems.Count > 0 && recentWorkbookItems.Count >= recentWorkbookMaxCount)
        {
            // remove the most stale one.
            IList<RecentWorkbookItem> recentWorkbooks = new List<RecentWorkbookItem>();

            foreach (var recentWorkbookItem in recentWorkbookItems)
            {
                IDictionary<string, string> recentWorkbookKeyValues = new Dictionary<string, string>();

                // Fallback for missing / empty values
                if (!configurationService.TryGetInstanceSettings(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook,
                    Resources.SettingRecentWorkbooks, recentWorkbookItem.FileName, out recentWorkbookKeyValues))
                {
                    configurationService.WriteInstanceValue(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook,
                        Resources.SettingRecentWorkbooks, recentWorkbookItem.FileName, Resources.SettingKeyWorkbookDateAdded,
                        DateTime.UtcNow.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                // Keys absent from an instance come back as default values, so an entry with no
                // date-added reads as 0 ticks and is picked as the oldest.
                recentWorkbooks.Add(
                    new RecentWorkbookItem(
                        GetRecentWorkbookSettingValue<Guid>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookIdentifier),
                        GetRecentWorkbookSettingValue<string>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookFileName),
                        GetRecentWorkbookSettingValue<string>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookFilePath),
                        GetRecentWorkbookSettingValue<long>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookDateAdded)));
            }

            // When tick values are equal, the first item in list order is chosen.
            var oldestWorkbook = recentWorkbooks.FirstOrDefault(x => x.DateAddedTicks == recentWorkbooks.Min(a => a.DateAddedTicks));

            configurationService.RemoveInstance(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook,
                Resources.SettingRecentWorkbooks, oldestWorkbook.FileName);

            // Uses the identifier stored with the entry; AddRecentWorkbookToConfig generates a new
            // Guid for it each time a workbook is added.
            menuRegistry.Unregister(oldestWorkbook.Identifier);
        }

        // always write new setting
        WriteRecentWorkbookInstanceValue(workbook.Filename, Resources.SettingKeyWorkbookIdentifier, Guid.NewGuid().ToString());
        // All four values go into the instance named by the file name, so workbooks with the same
        // file name in different folders share one instance.
        WriteRecentWorkbookInstanceValue(workbook.Filename, Resources.SettingKeyWorkbookFileName, workbook.Filename);
        WriteRecentWorkbookInstanceValue(workbook.Filename, Resources.SettingKeyWorkbookFilePath, workbook.FilePath);
        WriteRecentWorkbookInstanceValue(workbook.Filename, Resources.SettingKeyWorkbookDateAdded,
            DateTime.UtcNow.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));

        // The last-opened path is recorded for both new and already-listed workbooks.
        configurationService.WriteValue(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook, LastOpenedWorkbookSetting, workbook.FilePath);
        return true;
    }

    public IList<RecentWorkbookItem> InitialiseRecentWorkbooks()
    {
        configurationService.RegisterDefaultValue(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook, Resources.SettingRecentWorkbookMaxCount, DefaultRecentWorkbookCount);
        // The cap is read before the list is built because GetRecentWorkbookList trims against
        // recentWorkbookMaxCount.
        configurationService.TryGetInt32Value(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook, Resources.SettingRecentWorkbookMaxCount, out recentWorkbookMaxCount);

        configurationService.RegisterDefaultValue(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook, LastOpenedWorkbookSetting, string.Empty);
        configurationService.TryGetStringValue(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook, LastOpenedWorkbookSetting, out lastOpenedWorkbook);

        var recentWorkbookItems = GetRecentWorkbookList().ToList();

        for (var i = 0; i < recentWorkbookItems.Count; i++)
        {
            var recentWorkbook = new RecentWorkbookItem();
            IDictionary<string, string> recentWorkbookKeyValues = new Dictionary<string, string>();

            if (!configurationService.TryGetInstanceSettings(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook,
                    Resources.SettingRecentWorkbooks, recentWorkbookItems[i].FileName, out recentWorkbookKeyValues))
            {
                configurationService.WriteInstanceValue(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook,
                    Resources.SettingRecentWorkbooks, recentWorkbookItems[i].FileName, Resources.SettingKeyWorkbookFilePath,
                    DateTime.UtcNow.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            recentWorkbook.Identifier = GetRecentWorkbookSettingValue<Guid>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookIdentifier);
            recentWorkbook.FileName = GetRecentWorkbookSettingValue<string>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookFileName);
            recentWorkbook.FilePath = GetRecentWorkbookSettingValue<string>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookFilePath);
            recentWorkbook.DateAddedTicks = GetRecentWorkbookSettingValue<long>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookDateAdded);
        }

        // The items are returned as GetRecentWorkbookList built them, sorted by date-added with
        // the oldest first.
        return recentWorkbookItems;
    }

    /// <summary>
    /// Returns an empty list if the instance names cannot be read, or if the settings of any single
    /// instance cannot be read, which discards items already gathered.
    /// </summary>
    private IList<RecentWorkbookItem> GetRecentWorkbookList()
    {
        if (!configurationService.TryGetInstanceNames(
                Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook, Resources.SettingRecentWorkbooks, out var recentWorkbookItems))
        {
            logger.Warning("Failed to read Recent Workbooks from configuration file.");
            return new List<RecentWorkbookItem>();
        }

        // Get and prepare the list
        IList<RecentWorkbookItem> recentWorkbooks = new List<RecentWorkbookItem>();

        foreach (var recentWorkbookItem in recentWorkbookItems)
        {
            IDictionary<string, string> recentWorkbookKeyValues = new Dictionary<string, string>();

            // Fallback for missing / empty values to prevent crash
            if (!configurationService.TryGetInstanceSettings(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook, Resources.SettingRecentWorkbooks, recentWorkbookItem, out recentWorkbookKeyValues))
            {
                return new List<RecentWorkbookItem>();
            }

            recentWorkbooks.Add(
                new RecentWorkbookItem(
                    GetRecentWorkbookSettingValue<Guid>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookIdentifier),
                    GetRecentWorkbookSettingValue<string>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookFileName),
                    GetRecentWorkbookSettingValue<string>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookFilePath),
                    GetRecentWorkbookSettingValue<long>(recentWorkbookKeyValues, Resources.SettingKeyWorkbookDateAdded)));

            // Sorting again after each add keeps index 0 as the oldest entry, which the trim below
            // removes from both configuration and the list. With a cap of 2 and four entries, only
            // i = 3 passes the test, so one entry, the oldest, is dropped.
            recentWorkbooks = recentWorkbooks.OrderBy(a => a.DateAddedTicks).ToList();

            for (var i = 0; i < recentWorkbooks.Count; i++)
            {
                if (i > recentWorkbookMaxCount)
                {
                    configurationService.RemoveInstance(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook, Resources.SettingRecentWorkbooks, recentWorkbooks[0].FileName);
                    recentWorkbooks.Remove(recentWorkbooks[0]);
                }
            }
        }

        return recentWorkbooks;
    }

    /// <summary>
    /// Converts the stored string for the key to T using the TypeDescriptor converter for T; here T
    /// is Guid, string or long. A missing key yields default(T), such as Guid.Empty or 0, while a
    /// value that does not parse makes the converter throw.
    /// </summary>
    private T GetRecentWorkbookSettingValue<T>(IDictionary<string, string> recentWorkbookSetting, string settingName)
    {
        if (recentWorkbookSetting.TryGetValue(settingName, out var subValue))
        {
            var typeConverter = TypeDescriptor.GetConverter(typeof(T));
            return (T)typeConverter.ConvertFromString(subValue)!;
        }

        return default;
    }

    /// <summary>
    /// Writes the current UTC ticks only when an instance with that file name exists; otherwise
    /// nothing is written.
    /// </summary>
    private void UpdateWorkbookTime(string workbookFileName)
    {
        if (configurationService.TryGetInstanceSettings(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook,
                Resources.SettingRecentWorkbooks, workbookFileName, out _))
        {
            // update the time, so this workbook appears most recent
            configurationService.WriteInstanceValue(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook,
                Resources.SettingRecentWorkbooks, workbookFileName, Resources.SettingKeyWorkbookDateAdded,
                DateTime.UtcNow.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Writes one key of the recent-workbooks instance named settingName.
    /// </summary>
    private void WriteRecentWorkbookInstanceValue(string settingName, string settingKey, string settingValue) =>
        configurationService.WriteInstanceValue(Resources.SettingsCategoryGeneral, Resources.SettingsSubCategoryWorkbook,
            Resources.SettingRecentWorkbooks, settingName, settingKey, settingValue);
}
