using System.ComponentModel;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Client.Presentation.Recorders
{
    /// <summary>
    /// <see cref="ISqlRaceConfigurationViewModel"/>: the data source a recorder's editor or a data export starts it on. The
    /// settings are valid once a data source is named; as an export's destination they must not be read-only.
    /// </summary>
    public sealed class SqlRaceConfigurationViewModel : ISqlRaceConfigurationViewModel
    {
        private bool isReadOnly;

        public event PropertyChangedEventHandler PropertyChanged;

        public string DataSource { get; private set; }

        public bool IsCalledFromExportData { get; set; }

        public bool IsConfigurationValid => !string.IsNullOrWhiteSpace(DataSource);

        public bool IsExportConfigurationValid => IsConfigurationValid && !isReadOnly;

        public void Init(string dbEngineName, string dataSource, bool isReadOnly, bool isRemote, string folder)
        {
            this.isReadOnly = isReadOnly;
            DataSource = dataSource;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataSource)));
        }
    }
}
