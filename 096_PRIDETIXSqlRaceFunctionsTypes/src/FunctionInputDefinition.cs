/*
 * Groups a session key, connection string and identifier as plain settable properties.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Functions.Types;
public class FunctionInputDefinition
{
    public SessionKey SessionKey { get; set; }
    public string ConnectionString { get; set; }
    public string Identifier { get; set; }
}
