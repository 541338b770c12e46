/*
 * Pairs an application group with an item name, both set once in the constructor and read-only
 * afterwards.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;

internal class ConfigItemNameInfo
{
    public ConfigItemNameInfo(string appGroup, string itemName)
    {
        this.AppGroup = appGroup;
        this.ItemName = itemName;
    }

    public string AppGroup { get; }

    public string ItemName { get; }
}
