/*
 * Declares loading alarms from a file path or from the primary location, and saving them.
 */
namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmPersistenceService
{
    void Load(string alarmFilePath);

    void LoadPrimary();       
    
    void Save();
}
