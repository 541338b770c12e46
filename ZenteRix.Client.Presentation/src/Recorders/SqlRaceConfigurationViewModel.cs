using System.Collections.Generic;
using System.ComponentModel;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Client.Presentation.Recorders
{
    /// <summary>
    /// <see cref="ISqlRaceConfigurationViewModel"/>: the engine and data source a recorder's editor or a data export starts it
    /// on, which the user may change. The settings are valid once a data source is named; as an export's destination they
    /// must not be read-only.
    /// </summary>
    public sealed class SqlRaceConfigurationViewModel : ISqlRaceConfigurationViewModel
    {
        private bool isReadOnly;
        private string dataSource;
        private string dbEngine;

        public event PropertyChangedEventHandler PropertyChanged;

        public string DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataSource)));
            }
        }

        public string DbEngine
        {
            get => dbEngine;
            set
            {
                dbEngine = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DbEngine)));
            }
        }

        /// <summary>
        /// The engines SQL Race stores sessions in, by the names a recorder's DbEngine setting takes.
        /// </summary>
        public IReadOnlyList<string> DbEngines { get; } = new[] { "SQLite", "SQLServer" };

        public bool IsCalledFromExportData { get; set; }

        public bool IsConfigurationValid => !string.IsNullOrWhiteSpace(DataSource);

        public bool IsExportConfigurationValid => IsConfigurationValid && !isReadOnly;

        public void Init(string dbEngineName, string dataSource, bool isReadOnly, bool isRemote, string folder)
        {
            this.isReadOnly = isReadOnly;
            DbEngine = dbEngineName;
            DataSource = dataSource;
        }
    }
}
