namespace ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

/// <summary>
/// The Evaluation mode for which the alarm is created to perform alarm.
/// </summary>
internal enum EvaluationMode
{
    /// <summary>
    /// Alarm will be triggered by a user manually.
    /// </summary>
    Manual,
    /// <summary>
    /// Alarm will be triggered by a session start action every time new session is started.
    /// </summary>
    Live,
    /// <summary>
    /// Alarm will be triggered when session data is loaded.
    /// </summary>
    LoadSession
}
