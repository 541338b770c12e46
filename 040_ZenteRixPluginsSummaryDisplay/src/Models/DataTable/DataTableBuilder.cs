using System;
using System.Collections.Generic;
using System.Linq;

using SciChart.Charting.Model.DataSeries;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.SummaryDisplay.Enums;
using ZenteRix.Plugins.SummaryDisplay.ParameterProperties;
using ZenteRix.Plugins.SummaryDisplay.Properties;
using ZenteRix.Plugins.SummaryDisplay.SciCharts;
using ZenteRix.Plugins.SummaryDisplay.Snapshots.SnapshotFormatters;

namespace ZenteRix.Plugins.SummaryDisplay.Models.DataTable
{
    /// <summary>
    /// Builds what the summary display shows from the cached statistics: the grid's table (one row a lap: a hidden
    /// index, lap number, lap name and lap time, then one column for each statistic shown of each parameter) and the
    /// plot's series (one a statistic of each parameter set, x the lap's position in the session, plus the limit
    /// lines). A statistic column is named "parameter controller instance identifier|statistic"; its extended
    /// properties carry the header text, the parameter name as the tag that groups the columns, the shading colours
    /// with each lap's raw value, and the laps whose value lies outside the warning or critical limits.
    /// </summary>
    internal sealed class DataTableBuilder
    {
        /// <summary>
        /// Used both as the column's statistic name and as the key of its plot series.
        /// </summary>
        private const string EosColumnName = "EOS";

        private readonly DisplayCache.DisplayCache cache;
        private readonly ILogger logger;
        private readonly IParameterSetProvider parameterSetProvider;
        /// <summary>
        /// Guards only the swap of table, parametersAndEnabledStatistics and xyDataSeries. Rebuilds
        /// fill new objects outside the lock and publish them at the end, so readers never see a
        /// half-built table.
        /// </summary>
        private readonly object tableLock = new object();

        private Dictionary<string, List<string>> parametersAndEnabledStatistics = new Dictionary<string, List<string>>();
        private System.Data.DataTable table = new System.Data.DataTable();
        private IDictionary<Guid, IDictionary<string, IDataSeries<double, double>>> xyDataSeries =
            new Dictionary<Guid, IDictionary<string, IDataSeries<double, double>>>();

        public DataTableBuilder(IParameterSetProvider parameterSetProvider, DisplayCache.DisplayCache cache, ILogger logger)
        {
            this.parameterSetProvider = parameterSetProvider;
            this.cache = cache;
            this.logger = logger;
        }

        /// <summary>
        /// Parameter name to the names of the statistic columns shown for it, in column order.
        /// </summary>
        public Dictionary<string, List<string>> GetParametersAndEnabledStatistics()
        {
            lock (tableLock)
            {
                // Lists are copied too, so callers cannot change the published ones.
                return parametersAndEnabledStatistics.ToDictionary(p => p.Key, p => p.Value.ToList());
            }
        }

        public System.Data.DataTable GetThreadSafeCopyOfTable()
        {
            lock (tableLock)
            {
                return table.Copy();
            }
        }

        /// <summary>
        /// Parameter set instance identifier to its series by statistic name, or by "WMin", "WMax", "CMin" and
        /// "CMax" for the limit lines.
        /// </summary>
        public IDictionary<Guid, IDictionary<string, IDataSeries<double, double>>> GetXyDataSeries()
        {
            lock (tableLock)
            {
                // Handed out without a copy. A rebuild replaces the dictionary rather than
                // changing it, so a caller keeps the set it was given.
                return xyDataSeries;
            }
        }

        public void RebuildDataTable(ICompositeSessionController session, HideLapsOption hideLapsOption)
        {
            // HideLapsOption.Grid and HideLapsOption.Always hide insignificant laps in the grid.
            List<ILap> laps = GetLapsShown(session, hideLapsOption == HideLapsOption.Grid || hideLapsOption == HideLapsOption.Always);

            var newTable = new System.Data.DataTable();
            var newParametersAndStatistics = new Dictionary<string, List<string>>();

            // "Index" holds the lap's position in the shown list, not in the session.
            // AddStatisticColumn writes into Rows[lapIndex], relying on the rows being added in
            // this same order.
            newTable.Columns.Add("Index", typeof(int));
            newTable.Columns.Add(Resources.ColumnHeaderLap, typeof(int));
            newTable.Columns.Add(Resources.ColumnHeaderLapName, typeof(string));
            newTable.Columns.Add(Resources.ColumnHeaderLapTime, typeof(string));

            // Every row must exist before any statistic column is filled.
            for (int lapIndex = 0; lapIndex < laps.Count; lapIndex++)
            {
                ILap lap = laps[lapIndex];
                newTable.Rows.Add(lapIndex, (int)lap.Number, lap.Name, FormatterHelper.FormatLapTime(lap.LapTime));
            }

            foreach (IParameterController parameterController in GetShownParameterControllers())
            {
                var statisticNames = new List<string>();
                bool showShading = parameterController.GetValue<bool>(WellKnownParameterPropertyNames.ShowShading);

                foreach (StatisticOption statisticOption in FormatterHelper.GetDistinctOptions(
                             parameterController.GetValue<StatisticOption>(WellKnownParameterPropertyNames.StatisticsToDisplay)))
                {
                    string statisticName = statisticOption.ToString();

                    try
                    {
                        AddStatisticColumn(newTable, parameterController, laps, statisticName, showShading,
                            values => FormatterHelper.GetStatisticValue(values, statisticOption));
                        // Listed only once the column is filled, so a statistic whose value throws
                        // is neither a column nor listed.
                        statisticNames.Add(statisticName);
                    }
                    catch (NotImplementedException exception)
                    {
                        // A statistic the formatter has no value for is left out of the grid.
                        newTable.Columns.Remove(parameterController.InstanceIdentifier + "|" + statisticName);
                        logger.Warning("Summary display: statistic " + statisticName + " of " + parameterController.Name + " is not shown", exception);
                    }
                }

                if (parameterController.GetValue<bool>(WellKnownParameterPropertyNames.EndOfStraightStatisticsToDisplay))
                {
                    // Outside the try: an exception here ends the whole rebuild, and the previous
                    // table stays published.
                    AddStatisticColumn(newTable, parameterController, laps, EosColumnName, showShading, values => values.EosValue);
                    statisticNames.Add(EosColumnName);
                }

                // Keyed by name. Two shown controllers with the same name keep only the later
                // list, while their columns stay apart by instance identifier.
                newParametersAndStatistics[parameterController.Name] = statisticNames;
            }

            lock (tableLock)
            {
                table = newTable;
                parametersAndEnabledStatistics = newParametersAndStatistics;
            }
        }

        public void RebuildPlot(ICompositeSessionController session, HideLapsOption hideLapsOption, bool highlightCriticalPoints,
            bool highlightWarningPoints, bool showCriticalLimitLines, bool showWarningLimitLines)
        {
            // x is the lap's position in the session's lap list, which the lap axis labels with the lap number.
            List<ILap> sessionLaps = session.Laps.ToList();
            // HideLapsOption.Plot and HideLapsOption.Always hide insignificant laps in the plot.
            List<ILap> laps = GetLapsShown(session, hideLapsOption == HideLapsOption.Plot || hideLapsOption == HideLapsOption.Always);

            var newSeries = new Dictionary<Guid, IDictionary<string, IDataSeries<double, double>>>();

            foreach (IParameterSetController parameterSetController in parameterSetProvider.ParameterSetControllers)
            {
                IParameterController parameterController = GetShownParameterController(parameterSetController);

                if (parameterController == null)
                {
                    continue;
                }

                var seriesByName = new Dictionary<string, IDataSeries<double, double>>();

                foreach (StatisticOption statisticOption in FormatterHelper.GetDistinctOptions(
                             parameterController.GetValue<StatisticOption>(WellKnownParameterPropertyNames.StatisticsToDisplay)))
                {
                    try
                    {
                        seriesByName[statisticOption.ToString()] = CreateStatisticSeries(parameterController, laps, sessionLaps,
                            values => FormatterHelper.GetStatisticValue(values, statisticOption),
                            values => GetStatisticTimestamp(values, statisticOption), highlightCriticalPoints, highlightWarningPoints);
                    }
                    catch (NotImplementedException exception)
                    {
                        // As in the grid, a statistic the formatter has no value for is not plotted.
                        logger.Warning("Summary display: statistic " + statisticOption + " of " + parameterController.Name + " is not plotted", exception);
                    }
                }

                if (parameterController.GetValue<bool>(WellKnownParameterPropertyNames.EndOfStraightStatisticsToDisplay))
                {
                    seriesByName[EosColumnName] = CreateStatisticSeries(parameterController, laps, sessionLaps, values => values.EosValue,
                        values => double.NaN, highlightCriticalPoints, highlightWarningPoints);
                }

                // With no laps shown there are no limit lines, since there is no x range to draw
                // them over.
                if (laps.Count > 0)
                {
                    // The limit lines span from the first to the last shown lap's session
                    // position. For example, shown laps at positions 2 and 7 give lines from x 2
                    // to x 7.
                    double firstX = sessionLaps.IndexOf(laps.First());
                    double lastX = sessionLaps.IndexOf(laps.Last());

                    if (showWarningLimitLines && parameterController.ShowWarningLimits)
                    {
                        seriesByName["WMin"] = CreateLimitSeries(firstX, lastX, parameterController.WarningMinimum);
                        seriesByName["WMax"] = CreateLimitSeries(firstX, lastX, parameterController.WarningMaximum);
                    }

                    if (showCriticalLimitLines && parameterController.ShowCriticalLimits)
                    {
                        seriesByName["CMin"] = CreateLimitSeries(firstX, lastX, parameterController.CriticalMinimum);
                        seriesByName["CMax"] = CreateLimitSeries(firstX, lastX, parameterController.CriticalMaximum);
                    }
                }

                newSeries[parameterSetController.InstanceIdentifier] = seriesByName;
            }

            lock (tableLock)
            {
                xyDataSeries = newSeries;
            }
        }

        private static IDataSeries<double, double> CreateLimitSeries(double firstX, double lastX, double limit)
        {
            var series = new XyDataSeries<double, double>();
            // NaN timestamp, as in GetStatisticTimestamp: a limit point has no time to move the
            // cursor to.
            series.Append(firstX, limit, new SummaryDisplayPointMetaData { Timestamp = double.NaN });
            series.Append(lastX, limit, new SummaryDisplayPointMetaData { Timestamp = double.NaN });
            return series;
        }

        /// <summary>
        /// Min and Max points carry the time of the extreme, so a click on them moves the cursor there.
        /// </summary>
        private static double GetStatisticTimestamp(ParameterStatisticsValues values, StatisticOption statisticOption)
        {
            if (statisticOption == StatisticOption.Min)
            {
                return values.MinTime;
            }

            return statisticOption == StatisticOption.Max ? values.MaxTime : double.NaN;
        }

        private static bool IsOutside(double value, bool limitsShown, double minimum, double maximum)
        {
            // Always false when the limits are not shown. Bounds are inclusive: with minimum 10
            // and maximum 20, both 10 and 20 are inside and 20.1 is outside.
            return limitsShown && (value < minimum || value > maximum);
        }

        private void AddStatisticColumn(System.Data.DataTable newTable, IParameterController parameterController, List<ILap> laps,
            string statisticName, bool showShading, Func<ParameterStatisticsValues, double?> getValue)
        {
            // This name must match the one RebuildDataTable removes when the statistic throws.
            System.Data.DataColumn column = newTable.Columns.Add(parameterController.InstanceIdentifier + "|" + statisticName, typeof(string));
            column.ExtendedProperties["HeaderText"] = statisticName;
            column.ExtendedProperties["Tag"] = parameterController.Name;

            if (showShading)
            {
                column.ExtendedProperties["ShowShading"] = true;
                column.ExtendedProperties["ShadingPrimaryColour"] =
                    parameterController.GetValue<string>(WellKnownParameterPropertyNames.ShadingColorPrimary);
                column.ExtendedProperties["ShadingSecondaryColour"] =
                    parameterController.GetValue<string>(WellKnownParameterPropertyNames.ShadingColorSecondary);
            }

            for (int lapIndex = 0; lapIndex < laps.Count; lapIndex++)
            {
                ILap lap = laps[lapIndex];
                ParameterStatisticsValues values = cache.GetLapDataForParameter(parameterController.InstanceIdentifier, lap);
                // A lap with no cached values, or a null or NaN value, leaves the cell as DBNull
                // and gets no RawValue, Warning or Critical properties.
                double? value = values == null ? null : getValue(values);

                if (!value.HasValue || double.IsNaN(value.Value))
                {
                    continue;
                }

                newTable.Rows[lapIndex][column] = parameterController.FormatValue(value.Value);

                if (showShading)
                {
                    // Keyed by lap identifier, not row, so the value stays tied to its lap
                    // whichever rows are shown.
                    column.ExtendedProperties["RawValue_" + lap.Identifier] = value.Value;
                }

                column.ExtendedProperties["Warning_" + lap.Identifier] = IsOutside(value.Value, parameterController.ShowWarningLimits,
                    parameterController.WarningMinimum, parameterController.WarningMaximum);
                column.ExtendedProperties["Critical_" + lap.Identifier] = IsOutside(value.Value, parameterController.ShowCriticalLimits,
                    parameterController.CriticalMinimum, parameterController.CriticalMaximum);
            }
        }

        private IDataSeries<double, double> CreateStatisticSeries(IParameterController parameterController, List<ILap> laps,
            List<ILap> sessionLaps, Func<ParameterStatisticsValues, double?> getValue, Func<ParameterStatisticsValues, double> getTimestamp,
            bool highlightCriticalPoints, bool highlightWarningPoints)
        {
            var series = new XyDataSeries<double, double>();

            foreach (ILap lap in laps)
            {
                ParameterStatisticsValues values = cache.GetLapDataForParameter(parameterController.InstanceIdentifier, lap);
                double? value = values == null ? null : getValue(values);

                if (!value.HasValue || double.IsNaN(value.Value))
                {
                    continue;
                }

                var metadata = new SummaryDisplayPointMetaData
                {
                    Timestamp = getTimestamp(values),
                    IsCritical = highlightCriticalPoints && IsOutside(value.Value, parameterController.ShowCriticalLimits,
                        parameterController.CriticalMinimum, parameterController.CriticalMaximum),
                    IsWarning = highlightWarningPoints && IsOutside(value.Value, parameterController.ShowWarningLimits,
                        parameterController.WarningMinimum, parameterController.WarningMaximum)
                };

                // x is the position in the session, so hidden laps leave gaps. For example, with
                // laps 0 to 4 and lap 2 hidden, the points are at x 0, 1, 3 and 4.
                series.Append(sessionLaps.IndexOf(lap), value.Value, metadata);
            }

            return series;
        }

        /// <summary>
        /// The session's laps, without the insignificant ones when the option hides them in this view.
        /// </summary>
        private static List<ILap> GetLapsShown(ICompositeSessionController session, bool hideInsignificantLaps)
        {
            return hideInsignificantLaps
                ? session.Laps.Where(lap => lap.IsSignificantLap).ToList()
                : session.Laps.ToList();
        }

        /// <summary>
        /// The parameter controller of the set whose statistics are shown: the first available one, as the data
        /// handler requests them; none for the end-of-straight reference parameter, which only drives the EOS
        /// requests.
        /// </summary>
        private IParameterController GetShownParameterController(IParameterSetController parameterSetController)
        {
            IParameterController parameterController = parameterSetController.FirstAvailableParameterController;

            if (parameterController == null ||
                parameterController.GetValue<bool>(WellKnownParameterPropertyNames.EndOfStraightReferenceParameter))
            {
                return null;
            }

            return parameterController;
        }

        private IEnumerable<IParameterController> GetShownParameterControllers()
        {
            // Lazy: the parameter sets are read again each time the result is enumerated.
            return parameterSetProvider.ParameterSetControllers
                .Select(GetShownParameterController)
                .Where(parameterController => parameterController != null);
        }
    }
}
