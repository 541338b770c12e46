using System.ComponentModel;
using ZenteRix.Plugins.WaveformDisplay.Models.Legend;

namespace ZenteRix.Plugins.WaveformDisplay.Views.LegendLayout
{
    /// <summary>
    /// One cell of the legend: the named property of a parameter set or parameter view model as text,
    /// raised again whenever its owner raises that property (statistics give their value text).
    /// </summary>
    internal sealed class LegendCell : INotifyPropertyChanged
    {
        private readonly INotifyPropertyChanged owner;
        private readonly PropertyDescriptor property;

        public LegendCell(INotifyPropertyChanged owner, string propertyName)
        {
            this.owner = owner;
            property = TypeDescriptor.GetProperties(owner)[propertyName];
            owner.PropertyChanged += HandleOwnerPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Value
        {
            get
            {
                var value = property?.GetValue(owner);
                return value is TimeBasedParameterStatistic statistic ? statistic.Value : value?.ToString();
            }
        }

        /// <summary>
        /// The time of a time-based statistic, where the cursor stops for it; 0 for other values.
        /// </summary>
        public long Time => property?.GetValue(owner) is TimeBasedParameterStatistic statistic ? statistic.Time : 0;

        private void HandleOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == property?.Name)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Time)));
            }
        }
    }
}
