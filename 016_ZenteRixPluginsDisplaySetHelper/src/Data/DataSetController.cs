/*
 * Keeps one reference-counted data set per display set, keyed by instance identifier, along with a
 * handle holding this controller's reference to it. A newly added display set starts on the shared
 * empty data set. Each update rebuilds the points from the display set's locked data result and
 * swaps the new set and handle in under dataSetsLock. It then disposes the old handle so that set
 * can return to the pool, and raises DataSetUpdated. Removing a parameter from a registered
 * display set triggers an update, and RemoveDisplaySet unhooks that event before dropping the
 * entries.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZenteRix.Api;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.System;
    using ZenteRix.Api.Data.Request;
    using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

    internal sealed class DataSetController : DisposableBase, IDataSetController
    {
        #region Member Variables
        private readonly object dataSetsLock = new object();
        /// <summary>
        /// Parallel to dataSets: each entry is the reference this controller holds on the set
        /// stored under the same key, and disposing it gives that reference up.
        /// </summary>
        private readonly Dictionary<Guid, IDisposable> dataSetHandles = new Dictionary<Guid, IDisposable>();
        private readonly Dictionary<Guid, IManagedDataSet> dataSets = new Dictionary<Guid, IManagedDataSet>();
        private readonly IDisplayModel displayModel;
        private readonly ILogger logger;
        private readonly IManagedDataSetCache managedDataSetCache;
        #endregion
        #region Constructor
        public DataSetController(ILogger logger, IDisplayModel displayModel)
        {
            this.logger = logger;
            this.displayModel = displayModel;

            // Built sets come from this pool, which gets each one back once its last reference is
            // disposed.
            managedDataSetCache = new ManagedDataSetCache();
        }
        #endregion
        #region Implementation of IDataSetController
        public event EventHandler<DataSetUpdatedEventArgs>? DataSetUpdated;

        public void AddDisplaySet(IDisplaySet parameterDisplaySet)
        {
            lock (dataSetsLock)
            {
                var dataSet = ManagedRefCountedDataSet.Empty;
                // Dictionary.Add throws for an identifier already registered, before the display
                // set's event is hooked.
                dataSets.Add(parameterDisplaySet.InstanceIdentifier, dataSet);
                dataSetHandles.Add(parameterDisplaySet.InstanceIdentifier, dataSet.AddRef());
            }
            SubscribeToEventsOn(parameterDisplaySet);
        }

        public IManagedDataSet GetDataSet(Guid instanceIdentifier)
        {
            lock (dataSetsLock)
            {
                // Unknown identifiers get the shared empty set rather than null.
                return dataSets.TryGetValue(instanceIdentifier, out var dataSet) ? dataSet : ManagedRefCountedDataSet.Empty;
            }
        }

        public void RemoveDisplaySet(Guid instanceIdentifier)
        {
            // The display set is looked up in the display model to unhook its event; if it is
            // gone, an error is logged and the data entries are still removed.
            UnsubscribeFromEventsOnParameterDisplaySet(instanceIdentifier);

            lock (dataSetsLock)
            {
                // Nothing is registered under this identifier, so there is nothing to release.
                if (!dataSetHandles.TryGetValue(instanceIdentifier, out var dataSetHandle))
                {
                    return;
                }

                if (!dataSets.Remove(instanceIdentifier))
                {
                    logger.Error($"Failed to remove data-set for identifier {instanceIdentifier}");
                }
                if (!dataSetHandles.Remove(instanceIdentifier))
                {
                    logger.Error($"Failed to remove data-set handle for identifier {instanceIdentifier}");
                }

                // Drops this controller's reference; if it was the last, the set is marked
                // released and its Released handlers run here, while dataSetsLock is still held.
                dataSetHandle.Dispose();
            }
        }

        public void UpdateForAllDisplaySets()
        {
            IReadOnlyList<Guid> keys;
            lock (dataSetsLock)
            {
                // Taking a snapshot lets each update take dataSetsLock on its own, and lets
                // display sets be added or removed meanwhile without disturbing the loop.
                keys = dataSets.Keys.ToList();
            }

            foreach (var key in keys)
            {
                UpdateForDisplaySet(key);
            }
        }

        public void UpdateForDisplaySet(Guid instanceIdentifier)
        {
            // Built without holding dataSetsLock; the display set may be removed meanwhile, which
            // the handle check below covers.
            var newDataSet = BuildParameterDisplaySetDataSet(instanceIdentifier);
            IDisposable? newDataSetHandle = null;

            try
            {
                // The reference is taken at once, so every path below either stores it or disposes
                // it.
                newDataSetHandle = newDataSet.AddRef();
                // An empty result replaces the previous data set unless that one is already empty.
                // DataSetUpdated is raised either way.
                if (!newDataSet.IsEmpty || !GetDataSet(instanceIdentifier).IsEmpty)
                {
                    lock (dataSetsLock)
                    {
                        if (dataSetHandles.TryGetValue(instanceIdentifier, out var dataSetHandle))
                        {
                            // The old handle is disposed only after the new set and handle are
                            // stored, so the dictionaries never point at a set whose stored
                            // reference is gone.
                            dataSets[instanceIdentifier] = newDataSet;
                            dataSetHandles[instanceIdentifier] = newDataSetHandle;

                            dataSetHandle.Dispose();
                        }
                        else
                        {
                            // Lost the set, ownership of the handle is revoked,
                            // Ensure there are no leaks.
                            newDataSetHandle.Dispose();
                        }
                    }
                }
                else
                {
                    // Dump the set, the handle need not be preserved.
                    newDataSetHandle.Dispose();
                }
            }
            catch (Exception)
            {
                // A failure after AddRef gives the new reference back before rethrowing, so the
                // set can still return to the pool.
                newDataSetHandle?.Dispose();
                throw;
            }

            // Raised outside the lock, even when nothing was swapped because the old and new sets
            // were both empty.
            OnDataSetUpdated(instanceIdentifier);
        }
        #endregion
        #region Overrides
        protected override void OnDisposeManagedResources()
        {
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Pairs sample i of the first result (X) with sample i of the second (Y) up to the smaller
        /// sample count. It stops at the first index where their timestamps differ and skips
        /// samples where either DataStatus entry holds its default value. Example: X timestamps 10,
        /// 20, 30 and Y timestamps 10, 20, 35, with all statuses set, give two points; if X's
        /// status at 20 were default, only the point at 10 would be kept.
        /// </summary>
        private unsafe IManagedDataSet BuildDataSetForTwoContiguousParameters(IBatchSampleDataResult dataResult)
        {
            // Dev/Ops sanity check, should not occur
            if (dataResult == null || dataResult.Results.Count < 2)
            {
                return ManagedRefCountedDataSet.Empty;
            }

            var xResult = dataResult.Results[0];
            var yResult = dataResult.Results[1];

            // Check for unknown parameter results, should not occur either
            if (xResult?.Result == null || yResult?.Result == null)
            {
                return ManagedRefCountedDataSet.Empty;
            }

            // In ATLAS, some types of parameter results may not have timestamps, data or dataStatus.
            // E.g., Image parameter. Filter it out.
            if (xResult.Result.Data == null || yResult.Result.Data == null)
            {
                return ManagedRefCountedDataSet.Empty;
            }

            // We want to plot the minimum of the two samples
            var maxNumDataPoints = Math.Min(xResult.Result.SampleCount, yResult.Result.SampleCount);
            // A result with no samples gets the shared empty set instead of a pooled one.
            if (maxNumDataPoints == 0)
            {
                return ManagedRefCountedDataSet.Empty;
            }

            var xParameterTimestamps = xResult.Result.Timestamp;
            var yParameterTimestamps = yResult.Result.Timestamp;

            // A pooled set may be larger than needed and still hold earlier values; only the first
            // NumDataPoints entries, set at the end, count.
            var dataSet = managedDataSetCache.GetManagedDataSet(maxNumDataPoints);

            var index = 0;
            var timestampIndex = 0;
            // Pinning lets the loop read timestamps through pointers; it relies on each array
            // holding at least maxNumDataPoints entries.
            fixed (long* xTimestampPtr = xParameterTimestamps, yTimestampPtr = yParameterTimestamps)
            {
                for (var sampleIndex = 0; sampleIndex < maxNumDataPoints; ++sampleIndex)
                {
                    var timestamp = xTimestampPtr[sampleIndex];

                    // Different parameters have different timestamps
                    // We can only pair parameters up to the first discrepancy
                    if (timestamp != yTimestampPtr[sampleIndex])
                    {
                        break;
                    }
                    if (xResult.Result.DataStatus[sampleIndex] != default && yResult.Result.DataStatus[sampleIndex] != default)
                    {
                        // timestampIndex and index always advance together, so kept samples are
                        // packed at the front of all three arrays.
                        dataSet.Timestamps[timestampIndex++] = timestamp; // csharpier-ignore
                        dataSet.XValues[index] = xResult.Result.Data[sampleIndex];
                        dataSet.YValues[index] = yResult.Result.Data[sampleIndex];
                        ++index;
                    }
                }
            }

            dataSet.NumDataPoints = index;
            dataSet.IsCompleted = true;
            return dataSet;
        }

        /// <summary>
        /// Returns the shared empty set when the display set is unknown, hidden or not configured
        /// with its parameters, or when it has no data result.
        /// </summary>
        private IManagedDataSet BuildParameterDisplaySetDataSet(Guid instanceIdentifier)
        {
            if (!displayModel.TryGetDisplaySet(instanceIdentifier, out var displaySet))
            {
                logger.Error($"Failed to find identifier {instanceIdentifier}");
                return ManagedRefCountedDataSet.Empty;
            }
            if (!displaySet.Visible || !displaySet.HasParametersCorrectlyConfigured())
            {
                return ManagedRefCountedDataSet.Empty;
            }
            // The result comes back locked; the finally block unlocks it even if building throws.
            var dataResult = displaySet.GetDataResultLocked();

            if (dataResult == null)
            {
                return ManagedRefCountedDataSet.Empty;
            }

            try
            {
                return BuildDataSetForTwoContiguousParameters(dataResult);
            }
            finally
            {
                dataResult.Unlock();
            }
        }

        /// <summary>
        /// Only ParameterRemoved is routed here; the sender is cast back to the display set so its
        /// data can be rebuilt.
        /// </summary>
        private void HandleParameterDisplaySetParametersChanged(object sender, IdentifierEventArgs<Guid> e)
        {
            var parameterDisplaySet = (IDisplaySet)sender;
            UpdateForDisplaySet(parameterDisplaySet.InstanceIdentifier);
        }

        private void OnDataSetUpdated(Guid instanceIdentifier)
        {
            DataSetUpdated?.Invoke(this, new DataSetUpdatedEventArgs(instanceIdentifier));
        }

        private void SubscribeToEventsOn(IDisplaySet parameterDisplaySet)
        {
            parameterDisplaySet.ParameterRemoved += HandleParameterDisplaySetParametersChanged;
        }

        private void UnsubscribeFromEventsOn(IDisplaySet parameterDisplaySet)
        {
            parameterDisplaySet.ParameterRemoved -= HandleParameterDisplaySetParametersChanged;
        }

        private void UnsubscribeFromEventsOnParameterDisplaySet(Guid instanceIdentifier)
        {
            if (!displayModel.TryGetDisplaySet(instanceIdentifier, out var parameterDisplaySet))
            {
                logger.Error($"Failed to find identifier {instanceIdentifier}");
                return;
            }

            UnsubscribeFromEventsOn(parameterDisplaySet);
        }
        #endregion
    }
}
