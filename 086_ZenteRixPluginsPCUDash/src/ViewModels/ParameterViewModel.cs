/*
 * Wraps one parameter controller and pushes each new sample value to a fixed set of keyed
 * callbacks. UpdateValue reads the forward sample at a point. When that sample differs from the
 * last stored value, or forceUpdate is set, it stores the sample and calls every callback with its
 * key and the value. It returns whether that happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.PCUDash.ViewModels
{
    /// <summary>
    /// Bindable property proxying PCU can parameters.
    /// </summary>
    internal sealed class ParameterViewModel: WrapperViewModel<IParameterController>
    {
        private readonly ILogger logger;
        private readonly int canParameterCount;
        /// <summary>
        /// ToList copies the dictionary, so callbacks run in its enumeration order as of
        /// construction, and later changes to the passed dictionary are not seen.
        /// </summary>
        private readonly IList<KeyValuePair<string, Action<string, double>>> parameterUpdateActionPairs;

        private double value;

        public ParameterViewModel(
            ILogger logger,
            IDictionary<string, Action<string, double>> parameterUpdates,
            IParameterController parameterController)
            : base(parameterController)
        {
            this.logger = logger;
            this.parameterUpdateActionPairs = parameterUpdates.ToList();
            this.canParameterCount = this.parameterUpdateActionPairs.Count;
        }

        public bool UpdateValue(long currentPoint, bool isLive, bool forceUpdate = false)
        {
            var updated = false;
            double newValue;

            // With no sample at this point, the stored value stays the same and no callback runs.
            if (! Model.TryGetSampleDataValue(SampleDirection.Forward, currentPoint, isLive, out newValue))
                return updated;
            
            try
            {
                // double.Equals treats NaN as equal to NaN, so a repeated NaN sample does not
                // count as an update.
                if (value.Equals(newValue) && !forceUpdate) return updated;
                SetValue(newValue);
                updated = true;
            }
            catch (Exception e)
            {
                // A failing callback is only traced and swallowed. The value was already stored,
                // so the method returns false and the same sample is not applied again unless
                // forced.
                logger.Trace(e.Message, e);
            }
            return updated;
        }

        private void SetValue(double newValue)
        {
            value = newValue;
            for (var i = 0; i < canParameterCount; ++i)
            {
                var pair = parameterUpdateActionPairs[i];
                pair.Value.Invoke(pair.Key, newValue);
            }
        }
    }
}
