namespace ZenteRix.Plugins.Circuit.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using ZenteRix.Api;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Extensions;
    using ZenteRix.Platform.Properties;

    /// <seealso cref="ZenteRix.Plugins.Circuit.Common.ILoadLegacyCircuitService" />
    public class LoadLegacyCircuitService : ILoadLegacyCircuitService
    {
        /// <summary>
        /// Zero-based line indexes into the map file; the last two index the companion positions
        /// file instead.
        /// </summary>
        private const int LegacyCircuitNameLine = 1;
        private const int LegacyCircuitDistanceLine = 2;
        private const int LegacyCircuitMapDataPointsCountLine = 13;
        private const int LegacyCircuitMapDataPointsStartLine = 14;
        private const int LegacyCircuitMapCircuitPositionsStartLine = 3;
        private const int LegacyCircuitMapCircuitPositionCountLine = 1;

        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// A fixed en-US culture means '.' is always the decimal separator, whatever the machine's
        /// culture.
        /// </summary>
        private readonly CultureInfo fileCultureInfo;
        /// <summary>
        /// Sentinel returned for lines that hold no coordinate pair; ProcessCircuit skips any point
        /// equal to it.
        /// </summary>
        private readonly Point pointEmpty;

        public LoadLegacyCircuitService(IFileSystemProvider fileSystemProvider, ILogger logger, ISignalBus signalBus)
        {
            this.fileSystemProvider = fileSystemProvider;
            this.logger = logger;
            this.signalBus = signalBus;
            this.fileCultureInfo = new CultureInfo("en-US");
            this.pointEmpty = new Point(-1, -1);
        }

        public bool TryLoad(string filePath, out Circuit circuit)
        {
            // An empty circuit is assigned first so the out value is set on the early validation
            // failures. If ProcessCircuit fails, the out value becomes null instead.
            circuit = new Circuit();

            this.logger.Information("Processing circuit file {0}", filePath);
            // ValidateLineCount needs more than 14 lines, so a map must reach at least the first
            // data point line.
            if (!this.ValidatePath(filePath) || !this.TryReadAllLines(filePath, out var legacyFileLines) || !this.ValidateLineCount(legacyFileLines, LegacyCircuitMapDataPointsStartLine))
            {
                return false;
            }

            var circuitName = legacyFileLines[LegacyCircuitNameLine];

            circuit = this.ProcessCircuit(legacyFileLines);

            if (circuit == null)
            {
                return false;
            }

            if (circuit.DataPoints.Count == 0)
            {
                return false;
            }

            circuit.Name = circuitName;

            // Called only after the data point check above, since closing the lap reads the first
            // and last points.
            ValidationFullLap(circuit.DataPoints);

            var filePathMessage = $"Processing circuit map {filePath} complete: {circuit.DataPoints.Count} data points found";
            this.logger.Information(filePathMessage);

            // Positions are optional: a missing companion file still leaves TryLoad returning
            // true.
            this.LoadCircuitPositions(filePath, circuit);

            return true;
        }

        /// <summary>
        /// Example: "[5000][12][310]" splits on ']' into "[5000", "[12", "[310" and a trailing
        /// empty part, giving Distance 5000, MainStraightStart 12 and MainStraightEnd 310. A part
        /// that does not parse leaves that property at its default. A line without both brackets
        /// gives null.
        /// </summary>
        private Circuit ReadCircuitDistancesFromFileLine(string fileLine)
        {
            if (fileLine.Contains('[') && fileLine.Contains(']'))
            {
                var distances = fileLine.Split(']');
                if (distances.Length == 0)
                {
                    return null;
                }

                var data = new Circuit();

                var circuitDistanceIndex = 0;
                if (distances.Length > circuitDistanceIndex && this.TryParseCircuitDistance(distances[circuitDistanceIndex], out var circuitDistance))
                {
                    data.Distance = circuitDistance;
                }

                var circuitMainStraightStartDistanceIndex = 1;
                if (distances.Length > circuitMainStraightStartDistanceIndex && this.TryParseCircuitDistance(distances[circuitMainStraightStartDistanceIndex], out var circuitMainStraightStartDistance))
                {
                    data.MainStraightStart = circuitMainStraightStartDistance;
                }

                var circuitMainStraightEndDistanceIndex = 2;
                if (distances.Length > circuitMainStraightEndDistanceIndex && this.TryParseCircuitDistance(distances[circuitMainStraightEndDistanceIndex], out var circuitMainStraightEndDistance))
                {
                    data.MainStraightEnd = circuitMainStraightEndDistance;
                }

                return data;
            }

            return null;
        }

        /// <summary>
        /// NumberStyles.Any with en-US also accepts thousands separators, signs, surrounding
        /// whitespace and currency symbols. An empty part, such as the trailing one after the last
        /// ']', returns false with 0.
        /// </summary>
        private bool TryParseCircuitDistance(string distanceAsString, out double distance)
        {
            // Removing from the return the opening square bracket when needed.
            var distanceAsStringSanitized = distanceAsString.Replace("[", string.Empty);

            if (string.IsNullOrEmpty(distanceAsStringSanitized))
            {
                distance = 0;
                return false;
            }

            // Parses circuit distance and returns false when not able to.
            if (double.TryParse(distanceAsStringSanitized, NumberStyles.Any, this.fileCultureInfo, out distance))
            {
                return true;
            }

            distance = 0;
            return false;
        }

        /// <summary>
        /// Example: "[250]" gives 250. Text that is not an integer makes int.Parse throw, which
        /// ProcessCircuit catches. A line without brackets gives 0, which TryReadDataPoints
        /// rejects.
        /// </summary>
        private int GetDataPointCountFromFileLine(string fileLine)
        {
            if (fileLine.Contains('[') && fileLine.Contains(']'))
            {
                return int.Parse(fileLine.Replace("[", string.Empty).Replace("]", string.Empty), this.fileCultureInfo);
            }

            return 0;
        }

        /// <summary>
        /// Example: "[51.5 -0.12]" gives a Point with X -0.12 and Y 51.5, so the first value
        /// (latitude) lands in Y and the second (longitude) in X. The line is split on single
        /// spaces, so an extra space leaves an empty part that fails to parse and throws;
        /// ProcessCircuit catches that exception.
        /// </summary>
        private Point GetDataPointFromFileLine(string fileLine)
        {
            if (fileLine.Contains('[') && fileLine.Contains(']'))
            {
                var latAndLng = fileLine.Replace("[", string.Empty).Replace("]", string.Empty).Split(' ');
                if (latAndLng.Length > 1)
                {
                    var lng = double.Parse(latAndLng[1], this.fileCultureInfo);
                    var lat = double.Parse(latAndLng[0], this.fileCultureInfo);
                    return new Point(lng, lat);
                }
            }

            return this.pointEmpty;
        }

        /// <summary>
        /// Used for the positions file's count line, which holds a bare integer without brackets.
        /// Bad text throws, and ProcessCircuitPositions catches it.
        /// </summary>
        private int GetCircuitPositionCountFromFileLine(string fileLine)
        {
            return int.Parse(fileLine, this.fileCultureInfo);
        }

        private CircuitPosition GetCircuitPositionFromFileLine(string fileLine)
        {
            CircuitPosition circuitPosition = null;

            // Example of a line on file: `0    0.264514168939291        	 TK Pitstop` 
            // Where first character represents the CircuitPosition type (0 for a segment corner, 1 for a segment and 2 for a sector).
            string[] lineCsvValues = Regex.Split(fileLine, @"\s+");
            // The line is split on runs of whitespace, and the type token goes through
            // Enum.TryParse, so digits map by value onto CircuitPostionType and enum names are
            // accepted too. Fewer than three tokens, a type or distance that fails to parse, or a
            // line starting with whitespace (which gives an empty first token) yields null, and
            // the line is skipped. Distance is parsed with the invariant culture.
            if (lineCsvValues.Length >= 3 && Enum.TryParse(lineCsvValues[0], out CircuitPostionType circuitPostionType)
                && double.TryParse(lineCsvValues[1], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out var circuitPostionDistance))
            {
                // Must run before the name is read from index 2, because it rewrites that slot.
                ValidateNamesWithSpaces(lineCsvValues);

                if (circuitPostionType != CircuitPostionType.Sector)
                {
                    // The type's numeric value is cast straight to SegmentType.
                    circuitPosition = new Segment
                    {
                        Type = (SegmentType)circuitPostionType, Distance = circuitPostionDistance, Name = lineCsvValues[2],
                    };
                }
                else
                {
                    circuitPosition = new Sector
                    {
                        Distance = circuitPostionDistance, Name = lineCsvValues[2],
                    };
                }
            }

            return circuitPosition;
        }

        /// <summary>
        /// Example: the tokens 0, 0.26, TK and Pitstop leave "TK Pitstop" at index 2. The array is
        /// changed in place, and whitespace inside a name collapses to single spaces.
        /// </summary>
        private static void ValidateNamesWithSpaces(string[] lineCsvValues)
        {
            if (lineCsvValues.Length != 3)
            {
                lineCsvValues[2] = string.Join(" ", lineCsvValues.Skip(2));
            }
        }

        private void LoadCircuitPositions(string circuitFilePath, Circuit model)
        {
            // Reading circuit positions file
            var circuitPositionsFilePath = this.fileSystemProvider.ChangeExtension(circuitFilePath, PlatformResources.LegacySegmentFileExtension);

            this.logger.Information("Processing circuit position file {0}", circuitPositionsFilePath);
            // The path check is silent, so a map without a companion file logs only the
            // information line; an unreadable or too short file still logs warnings. More than 3
            // lines are required.
            if (!this.ValidatePath(circuitPositionsFilePath, false) || !this.TryReadAllLines(circuitPositionsFilePath, out var circuitPositionLines) || !this.ValidateLineCount(circuitPositionLines, LegacyCircuitMapCircuitPositionsStartLine))
            {
                return;
            }

            this.ProcessCircuitPositions(circuitPositionLines, model);
        }

        /// <summary>
        /// The header, distance, count and point reads run in this order. Any exception, including
        /// parse errors from the helpers and the count mismatch below, is logged as a warning and
        /// yields null.
        /// </summary>
        private Circuit ProcessCircuit(IList<string> legacyFileLines)
        {
            try
            {
                if (!this.ValidateFileHeader(legacyFileLines[0]))
                {
                    return null;
                }

                var circuit = this.TryReadCircuitDistances(legacyFileLines);
                if (circuit == null)
                {
                    return null;
                }

                if (!this.TryReadDataPoints(legacyFileLines, out var dataPointCount))
                {
                    return null;
                }

                // Every line from 14 to the end is tried, and lines without a bracketed pair are
                // skipped, so the points read must match the declared count exactly.
                for (var fileLineIndex = LegacyCircuitMapDataPointsStartLine; fileLineIndex < legacyFileLines.Count; fileLineIndex++)
                {
                    var dataPoint = this.GetDataPointFromFileLine(legacyFileLines[fileLineIndex]);
                    if (dataPoint != this.pointEmpty)
                    {
                        circuit.DataPoints.Add(dataPoint);
                    }
                }

                // Example: a declared count of 250 with 249 readable points fails the whole map.
                if (circuit.DataPoints.Count != dataPointCount)
                {
                    circuit.DataPoints.Clear();

                    throw new Exception("Invalid data point count");
                }

                return circuit;
            }
            catch (Exception ex)
            {
                this.logger.Warning($"Circuit Helper: Error processing circuit file. Error: {ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Lines from index 3 on are parsed, and segments and sectors go into their own lists in
        /// file order. A total that differs from the declared count only logs a warning and keeps
        /// what was read.
        /// </summary>
        private void ProcessCircuitPositions(IList<string> legacyFileLines, Circuit model)
        {
            try
            {
                if (!this.TryReadCircuitPositions(legacyFileLines, out var circuitPositionCount))
                {
                    return;
                }

                for (var fileLineIndex = LegacyCircuitMapCircuitPositionsStartLine; fileLineIndex < legacyFileLines.Count; fileLineIndex++)
                {
                    var circuitPosition = this.GetCircuitPositionFromFileLine(legacyFileLines[fileLineIndex]);
                    if (circuitPosition == null)
                    {
                        continue;
                    }

                    if (circuitPosition is Segment segment)
                    {
                        model.Segments.Add(segment);
                    }
                    else
                    {
                        model.Sectors.Add((Sector)circuitPosition);
                    }
                }

                // Ensuring we are reading all the segments and sectors from the legacy file
                if (model.Segments.Count + model.Sectors.Count != circuitPositionCount)
                {
                    this.logger.Warning("Circuit Helper: Error processing circuit file. Error: Invalid sector and segment count");
                }
            }
            catch (Exception ex)
            {
                this.logger.Warning($"Circuit Helper: Error processing circuit file. Error: {ex.Message}");
            }
        }

        /// <summary>
        /// A null result from the provider is rejected with a warning.
        /// </summary>
        private bool TryReadAllLines(string filePath, out IList<string> lines)
        {
            lines = this.fileSystemProvider.ReadAllLinesInFile(filePath);
            return this.Validate(l => l != null, lines, PlatformResources.LoadLegacyServiceFailedToReadCircuit);
        }

        /// <summary>
        /// The lap distance must be positive; the main straight values are not checked.
        /// </summary>
        private Circuit TryReadCircuitDistances(IList<string> legacyFileLines)
        {
            var circuit = this.ReadCircuitDistancesFromFileLine(legacyFileLines[LegacyCircuitDistanceLine]);
            if (!this.Validate(distance => distance > 0, circuit.Distance, PlatformResources.LoadLegacyServiceInvalidHeaderCircuitDistance))
            {
                return null;
            }

            return circuit;
        }

        /// <summary>
        /// The declared count must be positive, so a count line without brackets fails the load.
        /// </summary>
        private bool TryReadDataPoints(IList<string> legacyFileLines, out int dataPointCount)
        {
            dataPointCount = this.GetDataPointCountFromFileLine(legacyFileLines[LegacyCircuitMapDataPointsCountLine]);
            return this.Validate(count => count > 0, dataPointCount, PlatformResources.LoadLegacyServiceInvalidHeaderDataPoints);
        }

        private bool TryReadCircuitPositions(IList<string> legacyFileLines, out int circuitPositionCount)
        {
            circuitPositionCount = this.GetCircuitPositionCountFromFileLine(legacyFileLines[LegacyCircuitMapCircuitPositionCountLine]);
            return this.Validate(count => count > 0, circuitPositionCount, PlatformResources.LoadLegacyServiceInvalidHeaderSegmentsOrSectors);
        }

        private bool ValidateFileHeader(string legacyFileLine)
        {
            return this.Validate(line => line.Contains(PlatformResources.LegacyCircuitFileExtension), legacyFileLine, PlatformResources.LoadLegacyServiceInvalidHeader);
        }

        /// <summary>
        /// Requires Count to be greater than startLine, so the line at startLine exists.
        /// </summary>
        private bool ValidateLineCount(ICollection<string> lines, int startLine)
        {
            return this.Validate(l => l.Count > startLine, lines, PlatformResources.LoadLegacyServiceInvalidLineCount);
        }

        /// <summary>
        /// Code 0 from the read-only access check means the file is usable. Any other code fails
        /// and, when reportError is true, is logged with the path and the code.
        /// </summary>
        private bool ValidatePath(string filePath, bool reportError = true)
        {
            var fileErrorCode = this.fileSystemProvider.CanAccessFileInReadOnlyMode(filePath);
            var invalidPathMessage = string.Format(PlatformResources.LoadLegacyServiceFailedToLoadCircuit, filePath, fileErrorCode);
            return this.Validate(e => e == 0, fileErrorCode, invalidPathMessage, reportError);
        }

        /// <summary>
        /// Runs the predicate and returns its result, logging the message as a warning when the
        /// check fails and reportError is set.
        /// </summary>
        private bool Validate<T>(Predicate<T> checkValidPredicate, T parameter, string invalidMessage, bool reportError = true)
        {
            var isValid = true;

            if (!checkValidPredicate.Invoke(parameter))
            {
                if (reportError)
                {
                    this.logger.Warning(invalidMessage);
                }

                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Example: the points A, B, C become A, B, C, A, while a list that already ends on its
        /// first point is left alone. The list must not be empty.
        /// </summary>
        private static void ValidationFullLap(IList<Point> dataPoints)
        {
            if (dataPoints.First() != dataPoints.Last())
            {
                dataPoints.Add(dataPoints.First());
            }
        }

        // ReSharper disable once IdentifierTypo
        private enum CircuitPostionType
        {
            /// <summary>
            /// The values 0, 1 and 2 line up with the type digit in the first column of the
            /// positions file.
            /// </summary>
            SegmentCorner,
            Segment,
            Sector
        }
    }
}
