namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Extension methods on RequestType.
/// </summary>
public static class RequestTypeExtensions
{
    /// <summary>
    /// Returns whether the request type is a samples-type request
    /// </summary>
    /// <param name="requestType"> The request type. </param>
    /// <returns> True, if the request type is a samples-type request, otherwise false. </returns>
    public static bool IsSamplesRequest(this RequestType requestType)
    {
        // Only these two enum members count as sample requests; any other RequestType value,
        // including one added later, returns false.
        return requestType == RequestType.Samples || requestType == RequestType.FunctionSamples;
    }
}
