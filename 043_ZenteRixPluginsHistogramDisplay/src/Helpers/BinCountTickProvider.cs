/*
 * Supplies major axis ticks at every edge of a range split into equal bins, so gridlines line up
 * with the histogram bins. The constructor and Update both store the minimum, the bin count and
 * the width of one bin, and GetMajorTicks builds the tick list from these. Update also raises
 * PropertyChanged so listeners learn that the ticks changed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using ZenteRix.Api.Core.Presentation;
using ZenteRix.Platform;

using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals.Axes;

namespace ZenteRix.Plugins.HistogramDisplay.Helpers
{
    internal sealed class BinCountTickProvider : NumericTickProvider, INotifyPropertyChanged {
        private double min;
        private int numberOfBins;
        private double delta;

        public BinCountTickProvider(double min, double max, int numberOfBins) {
            Guard.GreaterThanOrEqualTo(numberOfBins, 1, "numberOfBins", "Because we should always have a bin.");

            this.min = min;
            // Width of one bin: min 0, max 10 and 4 bins give 2.5. A max below min gives a
            // negative width and descending ticks.
            delta = (max - min) / numberOfBins;
            this.numberOfBins = numberOfBins;
        }

        public override IList<double> GetMajorTicks(IAxisParams axis) {
            List<double> majorTicks = new List<double>();

            // Equal min and max give zero width, so no ticks are returned instead of
            // numberOfBins+1 identical ones.
            if (delta == 0) {
                return majorTicks;
            }

            // The inclusive bound yields numberOfBins+1 edges: min 0, width 2.5 and 4 bins give 0,
            // 2.5, 5, 7.5 and 10.
            for (int i = 0; i <= numberOfBins; i++) {
                majorTicks.Add(min + i*delta);
            }

            return majorTicks;
        }

        public void Update(double newMin, double newMax, int newNumberOfBins) {
            Guard.GreaterThanOrEqualTo(newNumberOfBins, 1, "newNumberOfBins", "Because we should always have a bin.");

            min = newMin;
            delta = (newMax - newMin) / newNumberOfBins;
            numberOfBins = newNumberOfBins;

            OnPropertyChanged("BinCountTickProvider");
        }

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
