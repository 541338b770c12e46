/*
 * Keeps one display's histograms keyed by parameter controller identifier, along with a shared bin
 * count and display range. Calls with an unknown identifier do nothing. UpdateBinConfiguration
 * records the shared settings and passes them to each histogram stored at that moment, so a
 * histogram added later keeps the configuration it was built with.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.HistogramDisplay.Model.Interfaces;

using SciChart.Charting.Visuals.Axes;

namespace ZenteRix.Plugins.HistogramDisplay.Model {
    internal sealed class HistogramSet {

        private readonly Dictionary<Guid, IHistogram> histograms;

        public HistogramSet(double minX, double maxX, int numberOfBins) {
            histograms = new Dictionary<Guid, IHistogram>();
            // No histograms are stored yet, so this call only sets the shared values.
            UpdateBinConfiguration(numberOfBins, minX, maxX, null);
        }
        
        /// <summary>
        /// Returns a copy, so callers cannot change the set through it and may add or remove
        /// entries while looping over the copy.
        /// </summary>
        public IDictionary<Guid, IHistogram> Histograms { get { return new Dictionary<Guid, IHistogram>(histograms); } }
        public double DisplayMaxX { get; set; }
        public double DisplayMinX { get; set; }
        public int NumberOfBins { get; set; }
        /// <summary>
        /// In bin indices, the x range runs from 0 up to NumberOfBins.
        /// </summary>
        public int BinMaxX { get { return NumberOfBins; } }
        public static int BinMinX { get { return 0; } }

        public void AddHistogram(Guid parameterControllerInstanceIdentifier, IHistogram histogram) {
            // An existing entry for the same identifier is replaced by the new histogram instead
            // of making Add throw.
            if (histograms.ContainsKey(parameterControllerInstanceIdentifier)) {
                histograms.Remove(parameterControllerInstanceIdentifier);
            }

            histograms.Add(parameterControllerInstanceIdentifier, histogram);
        }

        public void ClearHistograms() {
            histograms.Clear();
        }

        public void EnableHistogram(Guid parameterControllerInstanceIdentifier, Boolean enabled) {
            if (histograms.TryGetValue(parameterControllerInstanceIdentifier, out IHistogram histogram)) {
                histogram.Enabled = enabled;
            }
        }

        public void RefreshHistogram(Guid parameterControllerInstanceIdentifier, ISampleDataResult dataResult, ICompositeSessionController compositeSession, Boolean inGenericXAxisMode, ISignalQueue signalQueue) {
            if (histograms.TryGetValue(parameterControllerInstanceIdentifier, out IHistogram histogram)) {
                histogram.Refresh(dataResult, compositeSession, inGenericXAxisMode, signalQueue);
            }
            
        }

        public void RemoveHistogram(Guid parameterControllerInstanceIdentifier) {
            if (histograms.TryGetValue(parameterControllerInstanceIdentifier, out IHistogram _)) {
                histograms.Remove(parameterControllerInstanceIdentifier);
            }
        }

        public void UpdateBinConfiguration(int binsCount, double displayMin, double displayMax, IXAxisMappingInstance xAxisMappingInstance) {
            NumberOfBins = binsCount;
            DisplayMinX = displayMin;
            DisplayMaxX = displayMax;

            // Each histogram rebuilds its bins, which drops their counts until they are refreshed.
            foreach (IHistogram histogram in Histograms.Values) {
                histogram.UpdateBinConfiguration(binsCount, displayMin, displayMax, xAxisMappingInstance);
            }
        }

    }
}
