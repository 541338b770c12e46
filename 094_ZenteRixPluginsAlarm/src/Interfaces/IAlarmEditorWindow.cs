/*
 * Window contract that shows either the alarm editor or the summary, the summary taking triggered
 * data that may be null.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmEditorWindow : IWindow, IView
{
    void ShowEditor();

    void ShowSummary([CanBeNull] IAlarmTriggeredData triggeredData);
}
