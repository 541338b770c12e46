/*
 * Tracks, for each concrete statistic level, which owners want statistics and which
 * StatisticOption flags each one asked for, and turns those registrations into
 * statistics-controller calls plus one display option per parameter. Public Register and
 * Unregister calls expand Combined into every concrete level, adjust per-owner flags through
 * RegisterLevel and UnregisterLevel, then run UpdateParameterStatistics. A level is registered
 * with the controller when its first owner arrives and unregistered when its last owner leaves.
 * All owners' flags are merged into one shared combined option, which is written to each parameter
 * before data statistics are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Services
{
  internal sealed class StatisticsManager
  {
    /// <summary>
    /// Every StatisticLevel value except Combined and NotCalculated; Combined stands for all of
    /// these at once and is never stored as a key.
    /// </summary>
    private static readonly IList<StatisticLevel> AllStatisticLevels = Enum.GetValues(typeof(StatisticLevel)).OfType<StatisticLevel>().Distinct().Where(l => l != StatisticLevel.Combined && l != StatisticLevel.NotCalculated).ToList();
    /// <summary>
    /// Level to (owner to requested flags). Each owner entry counts as one reference to its level,
    /// and the entry count decides when the controller is registered or unregistered.
    /// </summary>
    private readonly Dictionary<StatisticLevel, Dictionary<string, StatisticOption>> levelReferenceCounter;
    private readonly ILogger logger;
    private readonly IParameterSetProvider parameterSetProvider;
    private readonly IStatisticsController statisticsController;

    /// <summary>
    /// Bitwise OR of every owner's flags at every level, recomputed by
    /// RefreshCombinedStatisticOption and written to parameters as StatisticsToDisplay.
    /// </summary>
    private StatisticOption combinedStatisticOption = StatisticOption.WaveformSync;

    internal StatisticsManager(IStatisticsController statisticsController, IParameterSetProvider parameterSetProvider, ILogger logger)
    {
      this.parameterSetProvider = parameterSetProvider;
      this.statisticsController = statisticsController;
      this.logger = logger;

      levelReferenceCounter = AllStatisticLevels.ToDictionary(l => l, v => new Dictionary<string, StatisticOption>());
    }

    internal void AddParameters(ICompositeSessionContainerController compositeSessionContainerController, IXAxisMappingInstance xAxisMappingInstance, IReadOnlyList<IParameterController> parameterControllers)
    {
      // Added parameters join only levels where some owner holds flags other than WaveformSync;
      // the update runs inside the loop, so once per such level and not at all when none
      // qualifies.
      foreach (var statisticLevel in levelReferenceCounter.Where(l => l.Value.Any(x => x.Value != StatisticOption.WaveformSync)).ToList())
      {
        statisticsController.RegisterForStatistics(parameterControllers, statisticLevel.Key);
        UpdateParameterStatistics(parameterControllers, compositeSessionContainerController, xAxisMappingInstance);
      }
    }

    internal StatisticOption GetCurrentStatisticLevelOptionRegistrations(string owner, StatisticLevel level)
    {
      var option = StatisticOption.WaveformSync;

      if (level == StatisticLevel.Combined)
      {
        // Exclusive OR keeps a flag held at exactly one or all three levels, while a flag held at
        // two levels cancels out.
        option = GetCurrentStatisticLevelOptionRegistrations(owner, StatisticLevel.ParameterSet)
                 ^ GetCurrentStatisticLevelOptionRegistrations(owner, StatisticLevel.PrimarySession)
                 ^ GetCurrentStatisticLevelOptionRegistrations(owner, StatisticLevel.AllSessions);
      }
      else if (levelReferenceCounter.ContainsKey(level) && levelReferenceCounter[level].ContainsKey(owner))
      {
        // An unknown level, or an owner with no entry at that level, leaves the WaveformSync
        // default.
        option = levelReferenceCounter[level][owner];
      }

      return option;
    }

    internal bool IsStatisticLevelActive(StatisticLevel level)
    {
      // Combined and NotCalculated are not keys, so passing them makes the indexer throw
      // KeyNotFoundException.
      return levelReferenceCounter[level].Any(l => l.Value != StatisticOption.WaveformSync);
    }

    /// <summary>
    /// Overwrites the owner's flags directly; unlike the other overload it neither registers the
    /// level with the controller nor refreshes the combined option or parameters, and a
    /// non-concrete level makes the indexer throw.
    /// </summary>
    internal void Register(string owner, StatisticLevel level, StatisticOption option)
    {
      levelReferenceCounter[level][owner] = option;
    }

    internal void Register(ICompositeSessionContainerController compositeSessionContainerController, IXAxisMappingInstance xAxisMappingInstance, IReadOnlyList<IParameterController> parameterControllers, string owner, StatisticLevel level, StatisticOption option)
    {
      if (level == StatisticLevel.Combined)
      {
        foreach (var statisticLevel in AllStatisticLevels)
        {
          RegisterLevel(parameterControllers, owner, statisticLevel, option);
        }
      }
      else
      {
        RegisterLevel(parameterControllers, owner, level, option);
      }

      UpdateParameterStatistics(parameterControllers, compositeSessionContainerController, xAxisMappingInstance);
    }

    internal void RemoveParameters(IReadOnlyList<IParameterController> parameterControllers)
    {
      // Any level with at least one owner counts here, including owners holding only WaveformSync,
      // which AddParameters skips.
      foreach (var statisticLevel in levelReferenceCounter.Where(l => l.Value.Count > 0).ToList())
      {
        statisticsController.UnregisterFromStatistics(parameterControllers, statisticLevel.Key);
      }
    }

    /// <summary>
    /// Drops the owner's whole entry at the level or levels without writing display options to
    /// parameters or refreshing statistics; only the combined option field is recomputed.
    /// </summary>
    internal void Unregister(IReadOnlyList<IParameterController> parameterControllers, string owner, StatisticLevel level)
    {
      if (level == StatisticLevel.Combined)
      {
        foreach (var statisticLevel in AllStatisticLevels)
        {
          UnregisterLevel(parameterControllers, owner, statisticLevel);
        }
      }
      else
      {
        UnregisterLevel(parameterControllers, owner, level);
      }
    }

    internal void Unregister(ICompositeSessionContainerController compositeSessionContainerController, IXAxisMappingInstance xAxisMappingInstance, IReadOnlyList<IParameterController> parameterControllers, string owner, StatisticLevel level, StatisticOption option)
    {
      if (level == StatisticLevel.Combined)
      {
        foreach (var statisticLevel in AllStatisticLevels)
        {
          UnregisterLevel(compositeSessionContainerController, xAxisMappingInstance, parameterControllers, owner, statisticLevel, option);
        }
      }
      else
      {
        UnregisterLevel(compositeSessionContainerController, xAxisMappingInstance, parameterControllers, owner, level, option);
      }

      UpdateParameterStatistics(parameterControllers, compositeSessionContainerController, xAxisMappingInstance);
    }

    private void RefreshCombinedStatisticOption()
    {
      // With no owners anywhere the result stays WaveformSync; otherwise each owner's flags are
      // OR-ed onto it.
      var updatedOption = StatisticOption.WaveformSync;

      foreach (var statisticLevelOption in levelReferenceCounter)
      {
        foreach (var owner in statisticLevelOption.Value)
        {
          updatedOption |= owner.Value;
        }
      }

      combinedStatisticOption = updatedOption;
    }

    private void RefreshStatisticsForAllParametersAndSessions(ICompositeSessionContainerController compositeSessionContainerController, IXAxisMappingInstance xAxisMappingInstance)
    {
      // Without a container the flags are still written to parameters, but no data refresh
      // happens.
      if (compositeSessionContainerController == null)
      {
        return;
      }

      statisticsController.RefreshDataStatistics(compositeSessionContainerController.PrimaryCompositeSession, xAxisMappingInstance, parameterSetProvider.ParameterSetControllers, false);
    }

    private void RegisterLevel(IReadOnlyList<IParameterController> parameterControllers, string owner, StatisticLevel level, StatisticOption option)
    {
      if (!levelReferenceCounter.ContainsKey(level))
      {
        logger.Error(@$"$Attempt to register a statistic level that doesn't exist in statistics manager: {level}");
        return;
      }

      var statisticOptions = levelReferenceCounter[level];

      if (!statisticOptions.ContainsKey(owner))
      {
        statisticOptions.Add(owner, option);
        // Only the first owner at a level triggers controller registration; later owners just add
        // their entry.
        if (statisticOptions.Count == 1)
        {
          statisticsController.RegisterForStatistics(parameterControllers, level);
        }
      }
      else
      {
        var existingOption = statisticOptions[owner];

        // HasFlag is true when every bit of option is already set, so a repeated request is logged
        // and changes nothing.
        if (existingOption.HasFlag(option))
        {
          logger.Error(@$"Attempt to register for {level} / {option} for {owner}, but current options already include it. Existing option is {existingOption}");
          return;
        }

        // OR acts as a union here. The check above ensures not all of option's bits are set
        // already. Any shared bits are kept.
        statisticOptions[owner] = existingOption | option;
      }
    }

    private void UnregisterLevel(IReadOnlyList<IParameterController> parameterControllers, string owner, StatisticLevel level)
    {
      var ownerList = levelReferenceCounter[level];

      // Remove returns false for an owner not registered at this level, so that case does nothing.
      if (!ownerList.Remove(owner))
      {
        return;
      }

      if (ownerList.Count == 0)
      {
        statisticsController.UnregisterFromStatistics(parameterControllers, level);
      }

      RefreshCombinedStatisticOption();
    }

    private void UnregisterLevel(ICompositeSessionContainerController compositeSessionContainerController, IXAxisMappingInstance xAxisMappingInstance, IReadOnlyList<IParameterController> parameterControllers, string owner, StatisticLevel level, StatisticOption option)
    {
      if (!levelReferenceCounter.ContainsKey(level))
      {
        logger.Error(@$"$Attempt to register a statistic level that doesn't exist in statistics manager: {level}");
        return;
      }

      var registeredStatisticLevel = levelReferenceCounter[level];

      if (!registeredStatisticLevel.ContainsKey(owner))
      {
        logger.Error(@$"Attempt to unregister from {level} / {option} statistics for {owner}, but {owner} had not existing registration");
        return;
      }

      var currentOption = registeredStatisticLevel[owner];

      // Every bit of option must already be set; otherwise the registration is left as it is.
      if (!currentOption.HasFlag(option))
      {
        logger.Error(@$"Attempt to unregister from {level} / {option} when such a registration did not exist. Current Registration is {currentOption}");
        return;
      }

      // Because all of option's bits are set in currentOption, exclusive OR clears exactly those
      // bits: A|B with option A leaves B.
      var updatedOption = currentOption ^ option;

      // An owner left with only WaveformSync or None is removed entirely, which also releases the
      // level when it was the last owner.
      if (updatedOption == StatisticOption.WaveformSync || updatedOption == StatisticOption.None)
      {
        UnregisterLevel(parameterControllers, owner, level);
      }
      else
      {
        registeredStatisticLevel[owner] = updatedOption;
      }
    }

    private void UpdateParameterStatistics(IEnumerable<IParameterController> parameterControllers, ICompositeSessionContainerController compositeSessionContainerController, IXAxisMappingInstance xAxisMappingInstance)
    {
      // The combined option is recomputed before being copied to the parameters, and parameters
      // are updated before the statistics refresh runs.
      RefreshCombinedStatisticOption();
      UpdateParameterStatisticsOptions(parameterControllers);
      RefreshStatisticsForAllParametersAndSessions(compositeSessionContainerController, xAxisMappingInstance);
    }

    private void UpdateParameterStatisticsOptions(IEnumerable<IParameterController> parameterControllers)
    {
      foreach (var parameterController in parameterControllers)
      {
        // Every parameter gets the same combined flags, whichever level or owner asked for them.
        parameterController.SetValue("StatisticsToDisplay", combinedStatisticOption);
      }
    }
  }
}
