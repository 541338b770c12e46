/*
 * Maps time-stamped samples of a chosen distance parameter onto an x axis. The constructor passes
 * the mapping itself to the view-model factory and wraps the resulting view model in a view. Map
 * reads the samples under the distance alias, repairs backward steps and spikes in place, can
 * shift the values so they are zero at the input start time, and returns the timestamps with these
 * values. Setting DistanceParameterName updates the single parameter input, saves the name through
 * the configuration service and raises ConfigurationChanged.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Presentation.AxisMapping;

namespace ZenteRix.Plugins.DistanceModeMapping;

internal sealed class DistanceModeMapping : DisposableBase, IDistanceModeMapping
{
    /// <summary>
    /// Plugin registers this mapping type under this identifier.
    /// </summary>
    public static readonly Guid UniqueId = new Guid("{efcf880f-5a80-4809-80a9-2dd4b65bd5ac}");

    private const string DefaultDistanceParameterName = "sLap:Chassis";

    /// <summary>
    /// A rise larger than this multiple of the average positive step counts as a spike.
    /// </summary>
    private const int AboveAverageAllowedSpike = 10;

    private readonly IDistanceModeConfigurationService configurationService;

    private readonly IDistanceModeAxisFactory distanceModeAxisFactory;

    private readonly XAxisMappingParameterInput[] parameterInputs;

    private XAxisMappingConfigurationViewBase configurationView;

    public DistanceModeMapping(
        IConfigurationViewModelFactory configurationViewModelFactory,
        IConfigurationViewFactory configurationViewFactory,
        IDistanceModeAxisFactory distanceModeAxisFactory,
        IDistanceModeConfigurationService configurationService)
    {
        // Runs before parameterInputs is assigned, so any read of DistanceParameterName during
        // this call returns the default name.
        var viewModel = configurationViewModelFactory.Create(this);
        this.configurationView = configurationViewFactory.Create(viewModel);

        this.distanceModeAxisFactory = distanceModeAxisFactory;
        this.configurationService = configurationService;

        // Exactly one input, under the distance alias; DistanceParameterName reads and writes
        // index 0.
        this.parameterInputs = new XAxisMappingParameterInput[]
        {
            new XAxisMappingParameterInput(ParameterAliases.Distance)
        };
    }

    public event EventHandler? ConfigurationChanged;

    public IXAxisMappingConfigurationView ConfigurationView => this.configurationView;

    public string DistanceParameterName
    {
        // parameterInputs is null only while the constructor is still running.
        get => this.parameterInputs == null ? DefaultDistanceParameterName : this.parameterInputs[0].ParameterIdentifier;
        set
        {
            this.parameterInputs[0].ParameterIdentifier = value;
            this.configurationService.UpdateDistanceModeMapping(value);
            this.OnConfigurationChanged();
        }
    }

    public IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs => this.parameterInputs;

    public IAxis GetAxis()
    {
        return this.distanceModeAxisFactory.CreateAxis();
    }

    public XAxisMappingOutput Map(IXAxisMappingInput input)
    {
        var sampleSet = input.AliasedSamples[ParameterAliases.Distance];

        // Both helpers overwrite elements of sampleSet in place, so the output carries the
        // adjusted values.
        NormaliseForDistanceModeMapping(input.Timestamps, sampleSet);

        if (input.ShouldOffsetToZero)
        {
            OffsetToZeroStartValue(input.Timestamps, sampleSet, input.StartTime);
        }

        // The end value is the last adjusted distance, or 0 when there are no samples.
        var endTime = sampleSet.Length > 0 ? sampleSet[sampleSet.Length - 1] : 0;
        return new XAxisMappingOutput(input.Timestamps, sampleSet, endTime);
    }

    /// <summary>
    /// Extends the line through the first two samples back to startTime and subtracts that value
    /// from every sample. For example, timestamps 10 and 20 with samples 5 and 7 and a start of 0
    /// give a slope of 0.2 and an offset of 3, so the samples become 2 and 4.
    /// </summary>
    private static void OffsetToZeroStartValue(long[] timestamps, double[] samples, long startTime)
    {
        if (samples.Length <= 1)
        {
            return;
        }

        var timeStep = timestamps[1] - timestamps[0];
        var sampleIncrementPerTime = (samples[1] - samples[0]) / timeStep;

        var timeDelta = timestamps[0] - startTime;

        var offset = samples[0] - sampleIncrementPerTime * timeDelta;

        for (var i = 0; i < samples.Length; i++)
        {
            samples[i] -= offset;
        }
    }

    protected override void OnDisposeManagedResources()
    {
        // The check uses the interface, but the cast is to the concrete ConfigurationView in order
        // to reach its ViewModel.
        if (this.configurationView is IConfigurationView)
        {
            ((ConfigurationView)this.configurationView).ViewModel!.Dispose();
        }

        this.configurationView = null!;
    }

    /// <summary>
    /// Averages only the strictly positive consecutive differences; drops and repeats are skipped.
    /// For example, [0,1,3,2,4] gives (1+2+2)/3.
    /// </summary>
    private static double CalculateAverageIncrement(double[] array)
    {
        if (array.Length == 0)
        {
            return 0;
        }

        double average = 0;
        var counter = 0;
        var previous = array[0];

        for (var i = 1; i < array.Length; i++)
        {
            if (array[i] <= previous)
            {
                previous = array[i];
                continue;
            }

            var difference = array[i] - previous;
            average += difference;

            counter++;
            previous = array[i];
        }

        return counter > 0 ? average / counter : 0;
    }

    /// <summary>
    /// Replaces sample i by extending the slope of the two samples before it; this needs i to be at
    /// least 2.
    /// </summary>
    private static void ExtrapolateSampleAtIndexBackwards(long[] timestamps, double[] samples, int i)
    {
        var timeInterval = timestamps[i - 1] - timestamps[i - 2];
        var timeDelta = (samples[i - 1] - samples[i - 2]) / timeInterval;

        var sampleInterval = timestamps[i] - timestamps[i - 1];

        samples[i] = samples[i - 1] + (timeDelta * sampleInterval);
    }

    /// <summary>
    /// Overwrites the sample before i, not sample i, using the slope from i to i+1. With i equal to
    /// 1, this rewrites the first sample.
    /// </summary>
    private static void ExtrapolateSampleAtIndexForwards(long[] timestamps, double[] samples, int i)
    {
        var timeInterval = timestamps[i + 1] - timestamps[i];
        var timeDelta = (samples[i + 1] - samples[i]) / timeInterval;

        var sampleInterval = timestamps[i] - timestamps[i - 1];

        samples[i - 1] = samples[i] - (timeDelta * sampleInterval);
    }

    /// <summary>
    /// Leaves the samples untouched when there are none or when the two arrays differ in length.
    /// For example, with uniform timestamps, [0,1,2,1,4] becomes [0,1,2,3,6]: the drop at index 3
    /// is extended to 3, and the later rise of 3 is added on top of that corrected value.
    /// </summary>
    private static void NormaliseForDistanceModeMapping(long[] timestamps, double[] samples)
    {
        if (timestamps.Length == 0 || samples.Length != timestamps.Length)
        {
            return;
        }

        var averageIncrement = CalculateAverageIncrement(samples) * AboveAverageAllowedSpike;

        var previousSample = samples[0];
        for (var i = 1; i < timestamps.Length; i++)
        {
            var currentSample = samples[i];

            var difference = currentSample - previousSample;
            if (difference > averageIncrement || difference < 0)
            {
                if (i > 1)
                {
                    ExtrapolateSampleAtIndexBackwards(timestamps, samples, i);
                }
                else if (i > 0 && timestamps.Length > i + 2)
                {
                    ExtrapolateSampleAtIndexForwards(timestamps, samples, i);
                }
                else
                {
                    // Reached only when i is 1 and there are at most three samples; the sample
                    // repeats the first value.
                    samples[i] = previousSample;
                }
            }
            else
            {
                // Adds the original step to the possibly corrected previous value, so every
                // earlier correction shifts all later samples.
                samples[i] = samples[i - 1] + difference;
            }

            // The next comparison uses the original value, not the rewritten one.
            previousSample = currentSample;
        }
    }

    private void OnConfigurationChanged()
    {
        this.ConfigurationChanged?.Invoke(this, EventArgs.Empty);
    }
}
