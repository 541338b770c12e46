/*
 * Turns a streaming ErrorPacket into the recorder's ErrorData. Plain fields are copied across,
 * while the type and status are translated between the two enum sets by explicit switches. The
 * aliases below make the unqualified ErrorStatus and ErrorType names refer to the recorder
 * contract enums, because both namespaces define them.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;
using MA.Streaming.OpenData;
using ErrorStatus = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets.ErrorStatus;
using ErrorType = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets.ErrorType;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;

internal class ErrorDataFactory : IErrorDataFactory
{
    public ErrorData Create(ErrorPacket packet)
    {
        return new ErrorData(packet.ErrorIdentifier, packet.Timestamp, packet.ApplicationName,
            packet.Group, packet.Name, packet.Description, ConvertErrorType(packet.Type), ConvertErrorStatus(packet.Status));
    }

    /// <summary>
    /// Only Active and Cleared have a mapping. Any other value throws ArgumentOutOfRangeException,
    /// which fails the whole conversion instead of falling back to a default.
    /// </summary>
    private static ErrorStatus ConvertErrorStatus(MA.Streaming.OpenData.ErrorStatus errorStatus)
    {
        return errorStatus switch
        {
            MA.Streaming.OpenData.ErrorStatus.Active => ErrorStatus.Active,
            MA.Streaming.OpenData.ErrorStatus.Cleared => ErrorStatus.Cleared,
            _ => throw new ArgumentOutOfRangeException(nameof(errorStatus), errorStatus, null)
        };
    }

    /// <summary>
    /// Only Information and Critical have a mapping. Any other value throws.
    /// </summary>
    private static ErrorType ConvertErrorType(MA.Streaming.OpenData.ErrorType errorType)
    {
        return errorType switch
        {
            MA.Streaming.OpenData.ErrorType.Information => ErrorType.Information,
            MA.Streaming.OpenData.ErrorType.Critical => ErrorType.Critical,
            _ => throw new ArgumentOutOfRangeException(nameof(errorType), errorType, null)
        };
    }
}
