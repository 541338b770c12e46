/*
 * Edits logging settings in a dialog. The constructor routes each stored value through its
 * property setter, so change notifications fire and the path and prefix are validated at once.
 * None of the setters compare old and new values, so every assignment notifies, and the path and
 * prefix setters also revalidate. GetSettings packs the four fields into a new LoggingSettings.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.UI.Mvvm;
using PRIDETIX.SqlRace.UI.Mvvm.Validation;

namespace PRIDETIX.SqlRace.UI.ViewModels
{
    internal class LoggingOptionsViewModel : DialogViewModelBase<LoggingOptionsViewModel>
    {
        private LogLevel logLevel;
        private string logFilePath;
        private string logFilePrefix;
        private bool logFilePerSession;

        public LoggingOptionsViewModel(LoggingSettings loggingSettings)
        {
            // OK is enabled only while the view model is valid and has no errors, and it returns
            // true as the dialog result.
            OkCommand = new RelayCommand<object>(o => DialogResult = OkCommandExecute(), o => IsValid && !HasErrors);

            LogLevel = loggingSettings.LogLevel;
            LogFilePath = loggingSettings.LogFilePath;
            LogFilePrefix = loggingSettings.LogFilePrefix;
            LogFilePerSession = loggingSettings.LogFilePerSession;
        }

        public LogLevel LogLevel
        {
            get => logLevel;
            set
            {
                logLevel = value;
                OnPropertyChanged(() => LogLevel);
            }
        }

        /// <summary>
        /// AllowEmptyStrings is false, so an empty path fails the Required rule just as null does.
        /// </summary>
        [Required(ErrorMessage = "Please provide log file path.", AllowEmptyStrings = false)]
        public string LogFilePath
        {
            get => logFilePath;
            set
            {
                logFilePath = value;
                OnPropertyChanged(() => LogFilePath);
                // Revalidates on every change, so the error shown for this field follows each
                // edit.
                ValidateExplicitly();
            }
        }

        [Required(ErrorMessage = "Please provide log file prefix.", AllowEmptyStrings = false)]
        public string LogFilePrefix
        {
            get => logFilePrefix;
            set
            {
                logFilePrefix = value;
                OnPropertyChanged(() => LogFilePrefix);
                ValidateExplicitly();
            }
        }

        public bool LogFilePerSession
        {
            get => logFilePerSession;
            set
            {
                logFilePerSession = value;
                OnPropertyChanged(() => LogFilePerSession);
            }
        }

        public LoggingSettings GetSettings() => new (logLevel, logFilePath, logFilePrefix, logFilePerSession);

        private bool? OkCommandExecute() => true;
    }
}
