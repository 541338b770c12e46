using System.ComponentModel;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// The view model of the SQL Race database settings shown in a recorder's editor (and in the data export's
    /// database target).
    /// </summary>
    public interface ISqlRaceConfigurationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The data source (server or file) chosen.
        /// </summary>
        string DataSource { get; }

        /// <summary>
        /// The database engine chosen (its name, as a recorder's DbEngine setting holds it).
        /// </summary>
        string DbEngine { get; }

        /// <summary>
        /// Set when the settings are shown for a data export rather than for a recorder.
        /// </summary>
        bool IsCalledFromExportData { get; set; }

        bool IsConfigurationValid { get; }

        /// <summary>
        /// Whether the settings are valid as an export's destination database.
        /// </summary>
        bool IsExportConfigurationValid { get; }

        /// <summary>
        /// Starts the settings on the database engine and data source given (the two flags and the folder as the
        /// caller's editor uses them).
        /// </summary>
        void Init(string dbEngineName, string dataSource, bool isReadOnly, bool isRemote, string folder);
    }
}
