/*
 * Holds a session key, connection string and alignment identifier as settable properties.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Functions.Types;
public class AlignmentFunctionInfo
{
    public SessionKey SessionKey { get; set; }
    public string ConnectionString { get; set; }
    public string AlignmentPdaIdentifier { get; set; }
}
