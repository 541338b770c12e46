/*
 * Declares reading alarm file content from a location and saving that content to a file path.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmRepository
{
    AlarmFileContent Load(string location);
 
    void Save([NotNull] string filePath, [NotNull] AlarmFileContent alarmFileContent);
}
