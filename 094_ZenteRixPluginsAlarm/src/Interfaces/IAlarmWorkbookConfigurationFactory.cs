/*
 * Declares converting alarm configuration to and from workbooks: create a configuration, build a
 * workbook section from one, or read one back from a workbook.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Model;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmWorkbookConfigurationFactory
{
    AlarmWorkbookConfiguration CreateAlarmWorkbookConfiguration();

    WorkbookSection CreateWorkbookSection([NotNull] AlarmWorkbookConfiguration alarmWorkbookConfiguration);

    AlarmWorkbookConfiguration ReadAlarmWorkbookConfiguration([NotNull] Workbook workbook);
}
