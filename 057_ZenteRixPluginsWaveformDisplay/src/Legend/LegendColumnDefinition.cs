using System.ComponentModel;
using System.Windows.Controls;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.Legend
{
    /// <summary>
    /// One column of the legend: the statistic level and option it shows, its header, the parameter
    /// property its cells read (announced through <see cref="PropertyChangedEventArgs"/>), its place
    /// and, for a session's column, the session. A level column can show a reference statistic in its
    /// place (<see cref="UseForAlternativeStatisticOption"/>) until <see cref="Reset"/>.
    /// </summary>
    internal sealed class LegendColumnDefinition : BindableBase
    {
        private readonly string defaultHeader;
        private readonly PropertyChangedEventArgs defaultPropertyChangedEventArgs;
        private string header;
        private DataGridLength width = DataGridLength.Auto;

        public LegendColumnDefinition(StatisticLevel level, StatisticOption option, string header, string propertyName, int index, SessionViewModel session = null)
        {
            Level = level;
            Option = option;
            this.header = defaultHeader = header;
            PropertyChangedEventArgs = defaultPropertyChangedEventArgs = new PropertyChangedEventArgs(propertyName);
            Index = index;
            Session = session;
            Identifier = $"{level}|{option}|{header}|{propertyName}|{index}|{session?.Model.Key}";
        }

        public StatisticLevel Level { get; }

        public StatisticOption Option { get; }

        public int Index { get; }

        public SessionViewModel Session { get; set; }

        /// <summary>
        /// Tells two columns apart: level, option, header (a level column showing reference statistics
        /// is built with the reference header), property, place and session.
        /// </summary>
        public string Identifier { get; }

        public string Header
        {
            get => header;
            private set => SetProperty(ref header, value);
        }

        /// <summary>
        /// Names the parameter property the column's cells show.
        /// </summary>
        public PropertyChangedEventArgs PropertyChangedEventArgs { get; private set; }

        public DataGridLength Width
        {
            get => width;
            set => SetProperty(ref width, value);
        }

        public void UseForAlternativeStatisticOption(string alternativeHeader, PropertyChangedEventArgs alternativePropertyChangedEventArgs)
        {
            Header = alternativeHeader;
            PropertyChangedEventArgs = alternativePropertyChangedEventArgs;
            OnPropertyChanged(nameof(PropertyChangedEventArgs));
        }

        public void Reset()
        {
            Header = defaultHeader;
            PropertyChangedEventArgs = defaultPropertyChangedEventArgs;
            OnPropertyChanged(nameof(PropertyChangedEventArgs));
        }
    }
}
