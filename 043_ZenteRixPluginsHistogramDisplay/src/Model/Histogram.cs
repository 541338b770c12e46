/*
 * Builds one parameter's histogram from a block of sampled data. Each valid sample's value picks a
 * bin, and the span until the next sample is added to that bin, measured either in time or along
 * the mapped x-axis. Bins are created by UpdateBinConfiguration, which the constructor calls.
 * Refresh clears and refills them, then derives each bin's percentage and running totals. Spans
 * whose values fall outside the bin range still count toward the total.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.HistogramDisplay.Model.Interfaces;
using ZenteRix.Plugins.HistogramDisplay.Signals;
using SELNEVO.Core;

using SciChart.Data.Model;

using System.Windows.Media;

namespace ZenteRix.Plugins.HistogramDisplay.Model {
    internal sealed class Histogram : IHistogram {
        public Histogram(IParameterController parameterController, double minX, double maxX, int numberOfBins, Color color, IXAxisMappingInstance xAxisMappingInstance) {
            ParameterController = parameterController;
            Color = color;
            // The bins exist once the constructor returns, and Refresh and ClearBins rely on that.
            UpdateBinConfiguration(numberOfBins, minX, maxX, xAxisMappingInstance);

            Enabled = true;
        }

        public IReadOnlyList<HistogramBin> Bins { get; private set; }
        public double BinWidth { get; private set; }
        public Color Color { get; set; }
        public bool Enabled { get; set; }
        public double MaxX { get; private set; }
        public double MinX { get; private set; }
        public int NumberOfBins { get; private set; }
        public IParameterController ParameterController { get; }
        public IXAxisMappingInstance XAxisMappingInstance { get; private set; }

        public void Refresh(ISampleDataResult dataResult, ICompositeSessionController compositeSession, Boolean inGenericXAxisMode, ISignalQueue signalQueue) {
            ISampleData parameterValues = dataResult.Result;
            IDataRange expectedDataRange = dataResult.Request.DataRange;

            Int64[] timestamps = parameterValues.Timestamps;
            Double[] data = parameterValues.Data;
            DataStatusType[] dataValueStatus = parameterValues.DataStatus;

            // If any array is missing, the previous results are kept, because the bins are cleared
            // only after this check.
            if (timestamps == null || data == null || dataValueStatus == null) {
                return;
            }

            // The mapping instance is passed only in x-axis mode. The session's extra offset
            // computed next is added to the requested range start and end below.
            Int64 offsetToPrimaryAndViewMode = compositeSession.ToTimeOffset(inGenericXAxisMode ? XAxisMappingInstance : null);
            Int64 extraSessionOffset = compositeSession.OffsetFromPrimary(offsetToPrimaryAndViewMode);

            Int32 relevantSampleCount = 0;
            Double totalTime = 0;

            ClearBins();

            Int32 numberOfSamples = parameterValues.SampleCount;

            // For a non-primary session in lap compare mode, the first sample's own timestamp
            // starts the first span instead of being clamped to the range start.
            Boolean isDistancePostLap = !compositeSession.IsPrimary && compositeSession.SessionCompareMode.IsLapMode();
            
            // In that mode the last sample is left out of the loop, so the range end is never used
            // as a closing edge. A limit of zero or less leaves the cleared bins at zero.
            Int32 limit = isDistancePostLap ? parameterValues.SampleCount - 1 : parameterValues.SampleCount;

            if (limit <= 0) {
                return;
            }

            // Otherwise the start is clamped to the offset range start: timestamps[0] of 90 with a
            // range start of 100 begins the first span at 100.
            Int64 previousTimestamp = isDistancePostLap ? timestamps[0] : Math.Max(timestamps[0], expectedDataRange.Start + extraSessionOffset);

            if (inGenericXAxisMode) {
                Double deltaDistance;
                Double previousXValue = XAxisMappingInstance.GetValueIntoLapOf(compositeSession, previousTimestamp);
                Double nextXValue;

                // The previous edge advances only on valid samples. With sample 1 invalid, sample
                // 2's span runs from t1 to t3, so a skipped sample's time goes to the next valid
                // sample.
                for (Int32 i = 0; i < limit; i++) {
                    if (dataValueStatus[i] != DataStatusType.Sample) {
                        continue;
                    }

                    Double currentXValue = previousXValue;
                    Int32 j = i + 1;
                    nextXValue = (j == numberOfSamples ? XAxisMappingInstance.GetValueIntoLapOf(compositeSession, expectedDataRange.End + extraSessionOffset) : XAxisMappingInstance.GetValueIntoLapOf(compositeSession, timestamps[j]));
                    previousXValue = nextXValue;

                    // Spans where the mapped value does not increase, including NaN, count neither
                    // to a bin nor to the total. The previous edge has already moved on to the
                    // next value.
                    if (!(nextXValue > currentXValue)) {
                        continue;
                    }
                    
                    deltaDistance = nextXValue - currentXValue;
                    Double dataValue = data[i];

                    if (IsInRange(dataValue)) {
                        // The range check comes first because GetBinIndex would give indices
                        // outside the list for values outside MinX..MaxX.
                        Bins[GetBinIndex(dataValue)].Absolute += deltaDistance;
                    }

                    totalTime += deltaDistance;
                    relevantSampleCount++;
                }
            } else {
                Int64 nextTimestamp = previousTimestamp;
                for (Int32 i = 0; i < limit; i++) {
                    if (dataValueStatus[i] != DataStatusType.Sample) {
                        continue;
                    }

                    Int64 currentTimestamp = nextTimestamp;
                    Int32 j = i + 1;
                    nextTimestamp = (j == numberOfSamples ? expectedDataRange.End + extraSessionOffset : timestamps[j]);

                    // Unlike the x-axis branch, zero or negative time spans are not skipped and
                    // are added as they are.
                    Int64 deltaTime = nextTimestamp - currentTimestamp;
                    Double dataValue = data[i];

                    if (IsInRange(dataValue)) {
                        Bins[GetBinIndex(dataValue)].Absolute += deltaTime;
                    }

                    totalTime += deltaTime;
                    relevantSampleCount++;
                }
            }
            
            Double runningPercentage = 0;
            Double runningAbsolute = 0;

            if (relevantSampleCount > 0) {
                foreach (HistogramBin bin in Bins) {
                    // A total under 0.001 in magnitude gives every bin 0%. Bins holding 2, 3 and 5
                    // of a total of 10 get 20%, 30% and 50%, with running totals of 20%, 50% and
                    // 100%. The running sum adds unrounded shares, so rounding errors do not build
                    // up.
                    Double relativePercentage = Math.Abs(totalTime) < 0.001 ? 0 : (bin.Absolute * 100) / totalTime;

                    bin.Percentage = Math.Round(relativePercentage, 2);                    
                    runningPercentage += relativePercentage;
                    bin.AggregatedPercentage = Math.Round(runningPercentage, 2);

                    runningAbsolute += bin.Absolute;
                    bin.AggregatedAbsolute = runningAbsolute;
                }
            } else if (inGenericXAxisMode) {
                signalQueue.Enqueue(new RequestDataRefresh());
            }                
        }

        public void UpdateBinConfiguration(int binsCount, double displayMin, double displayMax, IXAxisMappingInstance xAxisMappingInstance) {
            // A null mapping instance keeps the current one, so callers can change only the bin
            // range.
            if (xAxisMappingInstance != null) {
                XAxisMappingInstance = xAxisMappingInstance;
            }

            MinX = displayMin;
            MaxX = displayMax;
            NumberOfBins = binsCount;
            // MinX 0, MaxX 10 and 4 bins give a BinWidth of 2.5. A bin count of zero gives an
            // infinite width and an empty list.
            BinWidth = (MaxX - MinX) / NumberOfBins;

            // The bin list is replaced with new objects, so earlier counts are gone until the next
            // Refresh.
            CreateBins();
        }

        private void ClearBins() {
            foreach (HistogramBin bin in Bins) {
                bin.Clear();
            }
        }

        private void CreateBins() {
            List<HistogramBin> bins = new List<HistogramBin>();
            double lowerEdge = MinX;
            for (int i = 0; i < NumberOfBins; i++) {
                HistogramBin bin = new HistogramBin {
                    LowerEdge = lowerEdge,
                    UpperEdge = lowerEdge + BinWidth
                };
                bins.Add(bin);
                // Each lower edge is the previous upper edge, so the bins cover MinX..MaxX with no
                // gaps.
                lowerEdge = bin.UpperEdge;
            }

            Bins = bins;
        }

        private int GetBinIndex(double dataValue) {
            // With MinX 0 and width 2.5, the value 7.4 goes to bin 2. MaxX itself would compute
            // index NumberOfBins, one past the end, so it is placed in the last bin.
            return dataValue == MaxX ? NumberOfBins - 1 : (int)Math.Floor((dataValue - MinX) / BinWidth);
        }

        private bool IsInRange(double dataValue) {
            // Both ends are inclusive, which matches GetBinIndex's special case for MaxX.
            return dataValue <= MaxX && dataValue >= MinX;
        }
    }
}
