namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Names where the CfgX content for a configuration set is held.
/// </summary>
public enum ConfigurationSetStorage
{
    Database, // CfgX is stored within a SQL Server database
    DatabaseEncrypted, // CfgX is stored within a SQL Server database and is encrypted
    CfgxFile // CfgX is stored within a standalone file
}
