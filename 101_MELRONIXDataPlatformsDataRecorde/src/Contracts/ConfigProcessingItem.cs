/*
 * Fixed description of one configured item: the data source and session key it belongs to, its
 * name, identifier, interval, value type and description, all held as public readonly fields.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

internal class ConfigProcessingItem
{
    public readonly string DataSource;

    public readonly string SessionKey;

    public readonly string Identifier;

    public readonly uint Interval;

    public readonly ValueItemType Type;

    public readonly string Description;

    public readonly string Name;

    /// <summary>
    /// The constructor takes name before identifier, unlike the field order, so positional callers
    /// must pass the two strings in this order.
    /// </summary>
    public ConfigProcessingItem(
        string dataSource,
        string sessionKey,
        string name,
        string identifier,
        uint interval,
        ValueItemType type,
        string description)
    {
        this.DataSource = dataSource;
        this.SessionKey = sessionKey;
        this.Identifier = identifier;
        this.Interval = interval;
        this.Type = type;
        this.Description = description;
        this.Name = name;
    }
}
