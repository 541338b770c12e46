/*
 * Outcome of handling one packet: the data source and session key it belongs to, the configuration
 * results and SQL Race values it produced, and a result type. The handlers in this document return
 * the short constructor for rejection or retry and the full one with mapped values on success.
 */
using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

internal class PacketContainerHandleResult
{
    public readonly string DataSource;

    public readonly string SessionKey;

    public readonly IReadOnlyList<ConfigResult> ConfigResults;

    public readonly IReadOnlyList<ISqlRaceDto> Values;

    /// <summary>
    /// this indicates what the processing should be treated as. Data Processed, Data Rejected, Retry Processing.
    /// </summary>
    public readonly HandleResultType ResultType;

    /// <summary>
    /// Callers that omit resultType get ProcessingResult; the row and synchro handlers rely on this
    /// default for their success results.
    /// </summary>
    public PacketContainerHandleResult(string dataSource,
        string sessionKey,
        IReadOnlyList<ConfigResult> configResults,
        IReadOnlyList<ISqlRaceDto> values,
        HandleResultType resultType = HandleResultType.ProcessingResult)
    {
        this.DataSource = dataSource;
        this.SessionKey = sessionKey;
        this.ConfigResults = configResults;
        this.Values = values;
        this.ResultType = resultType;
    }

    /// <summary>
    /// Chains to the full constructor with empty arrays, so ConfigResults and Values are never null
    /// on this path even though no values are produced.
    /// </summary>
    public PacketContainerHandleResult(string dataSource, string sessionKey, HandleResultType resultType) : this(
        dataSource, sessionKey, Array.Empty<ConfigResult>(), Array.Empty<ISqlRaceDto>(), resultType)
    {
        this.DataSource = dataSource;
        SessionKey = sessionKey;
        this.ResultType = resultType;
    }
}
