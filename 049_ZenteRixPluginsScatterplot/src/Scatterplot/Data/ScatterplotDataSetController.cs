/*
 * Turns each registered scatterplot display set's locked batch sample data into a cached pixel
 * buffer and a list of best-fit line results. It rebuilds on zoom change, colour change or
 * parameter removal, and raises ScatterplotDataSetUpdated after each single-set rebuild. A display
 * set is registered with an empty placeholder. Each rebuild swaps in the new buffer and its
 * reference handle under a lock, then disposes the handle it replaces. Building takes a
 * three-parameter path that needs timestamps equal by index, or a two-parameter path that merges
 * the two timestamp lists, and both fill a shared list of raw points that feeds the fits. Fit
 * results for a display set are replaced as a group after each build, while locked reference lines
 * persist until unlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.BestFit;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Data
{
	/// <summary>
	/// UpdateScatterplotForDisplaySet stores a result only for identifiers already added through
	/// AddDisplaySet; for any other identifier it builds a data set and then releases it.
	/// </summary>
	public sealed class ScatterplotDataSetController : DisposableBase, IScatterplotDataSetController
	{
		public ScatterplotDataSetController(ILogger logger, IDisplayBorder border, IScatterplotDisplayModel displayModel,
			IZoomController zoomController, IBestFitFactory bestFitFactory)
		{
			this.logger = logger;
			this.border = border;
			this.displayModel = displayModel;
			this.zoomController = zoomController;
			this.bestFitFactory = bestFitFactory;

			// The cache hands out buffers sized by the sample count needed in both build paths.
			managedScatterplotDataSetCache = new ManagedScatterplotDataSetCache();

			// Every zoom change rebuilds all registered display sets; the handler is removed again
			// in OnDisposeManagedResources.
			this.zoomController.ZoomChanged += HandleZoomChanged;
		}

		public event EventHandler<ScatterplotDataSetUpdatedEventArgs> ScatterplotDataSetUpdated;

		public IReadOnlyList<IBestFitLineResultSet> BestFitLineResultSets
		{
			get
			{
				lock (scatterplotDataSetsLock)
				{
					// Returns a copy taken under the lock, so callers can enumerate it while
					// rebuilds add or remove results.
					return bestFitLineResultSets.ToList();
				}
			}
		}

		public void AddDisplaySet(IScatterplotDisplaySet parameterDisplaySet)
		{
			lock (scatterplotDataSetsLock)
			{
				// Each display set starts with the shared empty data set and a handle from AddRef
				// on it, so RemoveDisplaySet and UpdateScatterplotForDisplaySet find a handle to
				// dispose. Dictionary.Add throws on a duplicate identifier, so adding the same
				// display set twice fails here, before its events are subscribed a second time.
				var emptyDataSet = ManagedRefCountedScatterplotDataSet.Empty;
				scatterplotDataSets.Add(parameterDisplaySet.InstanceIdentifier, emptyDataSet);
				scatterplotDataSetHandles.Add(parameterDisplaySet.InstanceIdentifier, emptyDataSet.AddRef());
			}

			// Subscribed outside the lock; the handlers rebuild this display set when a parameter
			// is removed or its colour changes.
			SubscribeToEventsOn(parameterDisplaySet);
		}

		public double[] GetCurrentSampleSetCoefficients(Guid displaySetIdentifier)
		{
			// The list is cleared first because the build only fills it once it reaches a sample
			// loop; an early Empty return leaves it empty, which gives the zero-length result
			// below. The build also replaces this display set's best-fit results, but the built
			// data set itself is not stored.
			currentDataPoints.Clear();
			BuildParameterDisplaySetScatterplotDataSet(displaySetIdentifier);

			if (currentDataPoints.Count <= 0)
			{
				return new double[0];
			}

			// Fits all points with no axis limits and with the parameterless Compute, unlike the
			// per-parameter-set fits in CalculateBestFitLinePixels.
			var bestFit = bestFitFactory.Create();

			foreach (var dataPoint in currentDataPoints)
			{
				bestFit.AddSample(dataPoint.X, dataPoint.Y);
			}

			return bestFit.Compute().Coefficients;
		}

		public IManagedScatterplotDataSet GetScatterplotDataSet(Guid instanceIdentifier)
		{
			lock (scatterplotDataSetsLock)
			{
				// A missing or null entry yields the shared empty data set, so callers never
				// receive null.
				return scatterplotDataSets.TryGetValue(instanceIdentifier, out var scatterplotDataSet) && scatterplotDataSet != null
					? scatterplotDataSet
					: ManagedRefCountedScatterplotDataSet.Empty;
			}
		}

		public void RemoveDeletedBestFitLineRenderDetails(IList<IBestFitLineParameterSet> parameterSets)
		{
			lock (scatterplotDataSetsLock)
			{
				// Walks backwards so RemoveAt does not shift entries not yet visited. A result is
				// kept only if some parameter set in the list has its identifier; an empty list
				// removes every result, reference ones included.
				for (var index = bestFitLineResultSets.Count - 1; index >= 0; index--)
				{
					var renderDetails = bestFitLineResultSets[index];

					var parameterIsUsed = false;
					foreach (var parameterSet in parameterSets)
					{
						if (parameterSet.InstanceIdentifier != renderDetails.BestFitLineParameterSetIdentifier)
						{
							continue;
						}

						parameterIsUsed = true;
						break;
					}

					if (parameterIsUsed)
					{
						continue;
					}

					bestFitLineResultSets.RemoveAt(index);
				}
			}
		}

		public void RemoveDisplaySet(Guid instanceIdentifier)
		{
			// Unsubscribing goes through the display model; if the model no longer has this
			// scatterplot, the error is logged and removal continues.
			UnsubscribeFromEventsOnParameterDisplaySet(instanceIdentifier);

			lock (scatterplotDataSetsLock)
			{
				// Non-reference fit results are cleared before the handle check, so they go even
				// for an identifier that was never added.
				RemoveDisplaySetBestFitLineResultSets(instanceIdentifier);

				if (scatterplotDataSetHandles.TryGetValue(instanceIdentifier, out var scatterplotDataSetHandle) == false)
				{
					return;
				}

				// Each removal is logged separately on failure, and the handle is disposed only
				// after it has left the dictionary.
				if (scatterplotDataSets.Remove(instanceIdentifier) == false)
				{
					logger.Error("Failed to remove scatterplot data-set for identifier " + instanceIdentifier);
				}

				if (scatterplotDataSetHandles.Remove(instanceIdentifier) == false)
				{
					logger.Error("Failed to remove scatterplot data-set handle for identifier " + instanceIdentifier);
				}

				scatterplotDataSetHandle.Dispose();
			}
		}

		public void RemoveDisplaySetBestFitLineResultSets(Guid displaySetIdentifier)
		{
			lock (scatterplotDataSetsLock)
			{
				for (var index = bestFitLineResultSets.Count - 1; index >= 0; index--)
				{
					var renderDetail = bestFitLineResultSets[index];

					// Reference results are kept, so a reference line survives both a rebuild and
					// removal of its display set.
					if (renderDetail.DisplaySetIdentifier == displaySetIdentifier && renderDetail.IsReference == false)
					{
						bestFitLineResultSets.Remove(renderDetail);
					}
				}
			}
		}

		public void ResetCaches()
		{
			// Runs without the lock, unlike the code that touches the dictionaries.
			currentDataPoints.Clear();
			managedScatterplotDataSetCache.Clear();
		}

		public void UnlockReferenceLines()
		{
			foreach (var parameterLinesParameterSet in displayModel.BestFitLineParameterSets)
			{
				// Only locked reference sets are changed; clearing IsLocked makes the next build
				// of a matching display set recompute that reference result, because
				// CalculateBestFitLinePixels skips locked ones.
				if (parameterLinesParameterSet.IsReference == false || parameterLinesParameterSet.IsLocked == false)
				{
					continue;
				}

				parameterLinesParameterSet.IsLocked = false;
			}
		}

		public void UpdateScatterplotForDisplaySet(Guid instanceIdentifier)
		{
			// Built outside the lock; building uses the shared point list and the cache but not
			// the dictionaries.
			var scatterplotDataSet = BuildParameterDisplaySetScatterplotDataSet(instanceIdentifier);

			IDisposable newScatterplotDataSetHandle = null;
			try
			{
				// The new handle is taken before the swap, so the new data set is referenced
				// before the old handle is released.
				newScatterplotDataSetHandle = scatterplotDataSet.AddRef();
				lock (scatterplotDataSetsLock)
				{
					if (scatterplotDataSetHandles.TryGetValue(instanceIdentifier, out var oldScatterplotDataSetHandle))
					{
						scatterplotDataSets[instanceIdentifier] = scatterplotDataSet;
						scatterplotDataSetHandles[instanceIdentifier] = newScatterplotDataSetHandle;

						oldScatterplotDataSetHandle.Dispose();
					}
					else
					{
						// An identifier that was never added, or was already removed, keeps no
						// data: its new handle is released at once.
						newScatterplotDataSetHandle.Dispose();
					}
				}
			}
			catch (Exception)
			{
				// On failure the new handle is released and the exception passes on, and no update
				// event is raised.
				newScatterplotDataSetHandle?.Dispose();
				throw;
			}

			// Raised after the swap and outside the lock, so handlers calling
			// GetScatterplotDataSet see the new data.
			OnScatterplotDataSetUpdated(instanceIdentifier);
		}

		public void UpdateScatterplotsForAllDisplaySets()
		{
			IReadOnlyList<Guid> displaySets;

			lock (scatterplotDataSetsLock)
			{
				// The keys are copied so the lock is not held across rebuilds, which take it
				// themselves and raise events. A display set removed in the meantime just has its
				// new handle released.
				displaySets = scatterplotDataSets.Keys.ToList();
			}

			foreach (var parameterDisplaySet in displaySets)
			{
				UpdateScatterplotForDisplaySet(parameterDisplaySet);
			}
		}

		protected override void OnDisposeManagedResources()
		{
			zoomController.ZoomChanged -= HandleZoomChanged;
		}

		private static void ApplyFilterToDataPointsOnBothAxes(IEnumerable<Point> dataPoints, double xMin, double xMax, double yMin,
			double yMax, IBestFit bestFit)
		{
			// Bounds are inclusive: a point lying exactly on xMin, xMax, yMin or yMax is added to
			// the fit.
			foreach (var dataPoint in dataPoints)
			{
				if (dataPoint.X < xMin)
				{
					continue;
				}

				if (dataPoint.X > xMax)
				{
					continue;
				}

				if (dataPoint.Y < yMin)
				{
					continue;
				}

				if (dataPoint.Y > yMax)
				{
					continue;
				}

				bestFit.AddSample(dataPoint.X, dataPoint.Y);
			}
		}

		private static void ApplyFilterToDataPointsOnXAxis(IEnumerable<Point> dataPoints, double xMin, double xMax, IBestFit bestFit)
		{
			foreach (var dataPoint in dataPoints)
			{
				// Only X is tested, with the same inclusive bounds; Y is passed through unchecked.
				if (dataPoint.X < xMin)
				{
					continue;
				}

				if (dataPoint.X > xMax)
				{
					continue;
				}

				bestFit.AddSample(dataPoint.X, dataPoint.Y);
			}
		}

		private static void ApplyFilterToDataPointsOnYAxis(IEnumerable<Point> dataPoints, double yMin, double yMax, IBestFit bestFit)
		{
			foreach (var dataPoint in dataPoints)
			{
				// Only Y is tested, with the same inclusive bounds; X is passed through unchecked.
				if (dataPoint.Y < yMin)
				{
					continue;
				}

				if (dataPoint.Y > yMax)
				{
					continue;
				}

				bestFit.AddSample(dataPoint.X, dataPoint.Y);
			}
		}

		private IManagedScatterplotDataSet BuildParameterDisplaySetScatterplotDataSet(Guid instanceIdentifier)
		{
			// Each early exit returns the shared empty data set without touching the best-fit
			// results, so the previous results for this display set stay in place.
			if (displayModel.TryGetScatterplot(instanceIdentifier, out var scatterplotRenderDetails) == false)
			{
				logger.Error("Failed to find scatterplot for identifier " + instanceIdentifier);
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			var displaySet = scatterplotRenderDetails.DisplaySet;

			if (scatterplotRenderDetails.Visible == false ||
				ScatterplotParameterDisplaySetControllerExtensions.HasParametersCorrectlyConfiguredForScatterplot(displaySet) == false)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			// Data is read while the result is locked; the finally below unlocks it on every path,
			// including exceptions from the builders.
			var resultLocked = displaySet.GetDataResultLocked();
			if (resultLocked == null)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			try
			{
				// Three-parameter plotting needs at least three parameters and a complete display
				// set; any other case plots only the first two.
				if (displaySet.ParameterCount >= 3 && displaySet.IsComplete)
				{
					return BuildScatterplotDataSetForThreeParameters(resultLocked, displaySet);
				}

				return BuildScatterplotDataSetForTwoContiguousParameters(resultLocked, displaySet);
			}
			finally
			{
				resultLocked.Unlock();
			}
		}

		private unsafe IManagedScatterplotDataSet BuildScatterplotDataSetForThreeParameters(IBatchSampleDataResult dataResult,
			IScatterplotDisplaySet parameterDisplaySet)
		{
			if (dataResult == null ||
				dataResult.Results.Count < 2)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			// With exactly two results, the data is plotted as two parameters only when the third
			// controller reports it is unavailable; otherwise nothing is shown.
			if (dataResult.Results.Count == 2)
			{
				// two parameters, no z axis
				return parameterDisplaySet.ParameterControllers[2].IsAvailable == false
					? BuildScatterplotDataSetForTwoContiguousParameters(dataResult, parameterDisplaySet)
					: ManagedRefCountedScatterplotDataSet.Empty;
			}

			var xParameter = parameterDisplaySet.ParameterControllers[0];
			var yParameter = parameterDisplaySet.ParameterControllers[1];
			var zParameter = parameterDisplaySet.ParameterControllers[2];
			if (xParameter == null ||
				yParameter == null ||
				zParameter == null)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			var xDataResult = dataResult.Results[0];
			var yDataResult = dataResult.Results[1];
			var zDataResult = dataResult.Results[2];
			if (xDataResult?.Result == null ||
				yDataResult?.Result == null ||
				zDataResult?.Result == null)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			var zoom = zoomController.CurrentZoom;

			// X maps onto the border's left-to-right range and Y onto its bottom-to-top range,
			// both narrowed by the current zoom, while Z maps its display range onto 0..1 with no
			// zoom applied.
			var normX = NormalizeParameterDataForDisplay(xParameter, xDataResult.Result.Data, xDataResult.Result.SampleCount, border.Left,
				border.Right, zoom.XAxisMinimum, zoom.XAxisMaximum);
			var normY = NormalizeParameterDataForDisplay(yParameter, yDataResult.Result.Data, yDataResult.Result.SampleCount,
				border.Bottom, border.Top, zoom.YAxisMinimum, zoom.YAxisMaximum);
			var normZ = Normalization.Normalize(zDataResult.Result.Data, zParameter.DisplayMinimum, zParameter.DisplayMaximum, /* min */ 0,
				/* max */ 1);

			// Only the shortest of the three series is walked, and a zero length returns the empty
			// set before any buffer is taken from the cache.
			var dataLength = Math.Min(xDataResult.Result.SampleCount, yDataResult.Result.SampleCount);
			dataLength = Math.Min(dataLength, zDataResult.Result.SampleCount);
			if (dataLength == 0)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			// The buffer has room for dataLength entries; skipped samples leave its tail unused,
			// and NumDataPoints below says how many entries are valid.
			var scatterplotDataSet = managedScatterplotDataSetCache.GetManagedScatterplotDataSet(dataLength);

			var numberOfDataPoints = 0;
			currentDataPoints.Clear();
			// Pinning lets the loop read the source arrays and write the buffers through pointers;
			// the pins last only for this block.
			fixed (long* timestamps = xDataResult.Result.Timestamp, yTimestamps = yDataResult.Result.Timestamp,
				zTimestamps = zDataResult.Result.Timestamp)
				fixed (long* bufferTimestamps = scatterplotDataSet.Timestamps)
					fixed (double* xVals = xDataResult.Result.Data, yVals = yDataResult.Result.Data, zVals = zDataResult.Result.Data)
						fixed (DataStatusType* xstatus = xDataResult.Result.DataStatus, ystatus = yDataResult.Result.DataStatus,
							zstatus = zDataResult.Result.DataStatus)
							fixed (float* xPixels = normX, yPixels = normY, zPixels = normZ, xBufferPixels = scatterplotDataSet.XCoords,
								yBufferPixels = scatterplotDataSet.YCoords, zBufferPixels = scatterplotDataSet.ZCoords)
							{
								// These write cursors advance only for accepted samples, so
								// accepted points are packed at the start of each buffer with no
								// gaps.
								var tsPtr = bufferTimestamps;
								var xPtr = xBufferPixels;
								var yPtr = yBufferPixels;
								var zPtr = zBufferPixels;
								for (var sampIndex = 0; sampIndex < dataLength; sampIndex++)
								{
									var timestamp = timestamps[sampIndex];

									// If the three timestamps do not match, we can break, since other 3 parameter scatter displays would not work either
									if (timestamp != yTimestamps[sampIndex] || timestamp != zTimestamps[sampIndex])
									{
										break;
									}

									// A sample is skipped if any of the three series marks it
									// Missing or holds NaN, and the cursors stay where they are.
									if (xstatus[sampIndex] == DataStatusType.Missing ||
										ystatus[sampIndex] == DataStatusType.Missing ||
										zstatus[sampIndex] == DataStatusType.Missing)
									{
										continue;
									}

									var xValue = xVals[sampIndex];
									var yValue = yVals[sampIndex];
									var zValue = zVals[sampIndex];

									if (double.IsNaN(xValue) || double.IsNaN(yValue) || double.IsNaN(zValue))
									{
										continue;
									}

									*tsPtr++ = timestamp;
									*xPtr++ = xPixels[sampIndex];
									*yPtr++ = yPixels[sampIndex];
									*zPtr++ = zPixels[sampIndex];
									numberOfDataPoints++;
									// Raw values, not pixels, go to the shared list, so fits work
									// in the parameters' own units; Z is not kept.
									currentDataPoints.Add(new Point { X = xValue, Y = yValue });
								}
							}

			// Best-fit results are recomputed from the accepted points before the count and flags
			// are set on the buffer.
			CalculateBestFitLinePixels(currentDataPoints, parameterDisplaySet);
			scatterplotDataSet.NumDataPoints = numberOfDataPoints;
			scatterplotDataSet.HasNoZAxis = false;
			scatterplotDataSet.IsCompleted = true;
			return scatterplotDataSet;
		}

		private unsafe IManagedScatterplotDataSet BuildScatterplotDataSetForTwoContiguousParameters(IBatchSampleDataResult dataResult,
			IScatterplotDisplaySet parameterDisplaySet)
		{
			if (dataResult == null ||
			   dataResult.Results.Count < 2)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			var xParameter = parameterDisplaySet.ParameterControllers[0];
			var yParameter = parameterDisplaySet.ParameterControllers[1];

			var xDataResult = dataResult.Results[0];
			var yDataResult = dataResult.Results[1];
			if (xDataResult?.Result == null || yDataResult?.Result == null)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			if (xDataResult.Result.Data == null || yDataResult.Result.Data == null)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			var zoom = zoomController.CurrentZoom;

			var normX = NormalizeParameterDataForDisplay(xParameter, xDataResult.Result.Data, xDataResult.Result.SampleCount,
				border.Left, border.Right, zoom.XAxisMinimum, zoom.XAxisMaximum);
			var normY = NormalizeParameterDataForDisplay(yParameter, yDataResult.Result.Data, yDataResult.Result.SampleCount,
				border.Bottom, border.Top, zoom.YAxisMinimum, zoom.YAxisMaximum);

			// dataLength caps the number of loop steps, not the number of matches; each step
			// either advances one index past the smaller timestamp or consumes a matched pair.
			var dataLength = Math.Min(xDataResult.Result.SampleCount, yDataResult.Result.SampleCount);
			if (dataLength == 0)
			{
				return ManagedRefCountedScatterplotDataSet.Empty;
			}

			var scatterplotDataSet = managedScatterplotDataSetCache.GetManagedScatterplotDataSet(dataLength);

			var numberOfPixels = 0;
			var numberOfDataPoints = 0;
			currentDataPoints.Clear();
			fixed (long* xTimestamps = xDataResult.Result.Timestamp)
				fixed (long* yTimestamps = yDataResult.Result.Timestamp)
				{
					var xIndex = 0; // index for mapping x-parameter timestamps onto the y-parameter timestamps
					var yIndex = 0;
					// This is a merge of two timestamp-sorted lists. Example: x timestamps 10, 20,
					// 30 and y timestamps 20, 30, 40 give dataLength 3; step 0 sees 10 < 20 and
					// moves xIndex to 1; step 1 matches 20 and writes point 0; step 2 matches 30
					// and writes point 1, so two points result.
					for (var sampIndex = 0; sampIndex < dataLength; sampIndex++)
					{
						var xTimestamp = xTimestamps[xIndex];
						var yTimestamp = yTimestamps[yIndex];

						// Since both lists are sorted by timestamp, see t hat timestamp matches.  If not, advance.
						if (xTimestamp != yTimestamp)
						{
							// The index holding the earlier timestamp moves forward so that series
							// can catch up with the other.
							if (xTimestamp > yTimestamp)
							{
								yIndex++;
							}
							else
							{
								xIndex++;
							}

							continue;
						}

						// Data status has to be good.  We already know both parameters aren't "unavailable"
						if (xDataResult.Result.DataStatus[xIndex] == DataStatusType.Missing ||
							yDataResult.Result.DataStatus[yIndex] == DataStatusType.Missing)
						{
							yIndex++;
							xIndex++;
							continue;
						}

						// Both have to be not NaN
						var xValue = xDataResult.Result.Data[xIndex];
						var yValue = yDataResult.Result.Data[yIndex];
						if (double.IsNaN(xValue) || double.IsNaN(yValue))
						{
							yIndex++;
							xIndex++;
							continue;
						}

						// don't write timestamps.  Use the same ones from the x-axis.
						scatterplotDataSet.Timestamps[numberOfPixels++] = xTimestamps[xIndex];
						// The timestamp and coordinate counters rise together, so entry k of each
						// buffer describes the same sample. normX and normY are indexed by each
						// series' own index because they were normalized from the unmerged arrays.
						scatterplotDataSet.XCoords[numberOfDataPoints] = normX[xIndex];
						scatterplotDataSet.YCoords[numberOfDataPoints] = normY[yIndex];
						numberOfDataPoints++;
						yIndex++;
						xIndex++;

						// As in the three-parameter path, raw values feed the fits.
						currentDataPoints.Add(new Point { X = xValue, Y = yValue });
					}
				}

			CalculateBestFitLinePixels(currentDataPoints, parameterDisplaySet);
			scatterplotDataSet.NumDataPoints = numberOfDataPoints;
			// This path never writes ZCoords; HasNoZAxis marks the buffer as two-dimensional.
			scatterplotDataSet.HasNoZAxis = true;
			scatterplotDataSet.IsCompleted = true;
			return scatterplotDataSet;
		}

		private void CalculateBestFitLinePixels(IList<Point> dataPoints, IScatterplotDisplaySet displaySet)
		{
			var newBestFitLineResultSets = new List<IBestFitLineResultSet>();
			// When there are more results than parameter sets, the non-reference lines below take
			// the display set's colour instead of their parameter set's colour.
			var parameterSetCountChanged = BestFitLineResultSets.Count > displayModel.BestFitLineParameterSets.Count;
			foreach (var parameterSet in displayModel.BestFitLineParameterSets)
			{
				// Only parameter sets whose X and Y names match this display set's first two
				// parameters apply here.
				if (parameterSet.XParameterName != displaySet.ParameterControllers[0].Name ||
					parameterSet.YParameterName != displaySet.ParameterControllers[1].Name)
				{
					continue;
				}

				if (parameterSet.IsReference)
				{
					// A locked reference set is skipped, and since
					// RemoveDisplaySetBestFitLineResultSets keeps reference results, its earlier
					// result stays as it was.
					if (parameterSet.IsLocked)
					{
						continue;
					}

					// An unlocked reference set replaces any earlier result for the same parameter
					// set, using its stored coefficients with a correlation of 1. It is then
					// locked, so later rebuilds leave it alone until UnlockReferenceLines.
					DeleteReferenceLineResultSet(parameterSet.InstanceIdentifier);
					newBestFitLineResultSets.Add(new BestFitLineResultSet(parameterSet.InstanceIdentifier,
						displaySet.InstanceIdentifier, parameterSet.XParameterName, parameterSet.YParameterName,
						parameterSet.ReferenceCoefficients, 1, parameterSet.ColorDetail, true, parameterSet.DecimalPlaces,
						parameterSet.FormulaSuffix, parameterSet.ShowFormula));
					parameterSet.IsLocked = true;
				}
				else
				{
					// Not reference

					var minimumNumberOfDataPoints = parameterSet.ForceOrder ? parameterSet.Order + 1 : parameterSet.MaxOrder;
					if (dataPoints.Count < minimumNumberOfDataPoints)
					{
						continue;
					}

					var bestFit = bestFitFactory.Create();
					GetFilteredDataPoints(dataPoints, parameterSet.LimitXAxis, parameterSet.XAxisMin,
						parameterSet.XAxisMax, parameterSet.LimitYAxis, parameterSet.YAxisMin, parameterSet.YAxisMax, bestFit);

					if (bestFit.SampleCount < minimumNumberOfDataPoints)
					{
						continue;
					}

					IBestFitResult bestFitResult;
					if (parameterSet.ForceOrder)
					{
						bestFitResult = bestFit.Compute(parameterSet.Order);
					}
					else
					{
						bestFitResult = bestFit.Compute();
					}
					var coefficients = bestFitResult.Coefficients;
					var correlationCoefficient = bestFitResult.CorrelationCoefficient;

					newBestFitLineResultSets.Add(new BestFitLineResultSet(parameterSet.InstanceIdentifier,
						displaySet.InstanceIdentifier, parameterSet.XParameterName, parameterSet.YParameterName, coefficients,
						correlationCoefficient, parameterSetCountChanged
							? new ColorDetails(displaySet.Color, true)
							: parameterSet.ColorDetail, false, parameterSet.DecimalPlaces, parameterSet.FormulaSuffix,
						parameterSet.ShowFormula));
				}
			}

			// The display set's old non-reference results are swapped for the new list in one
			// locked step, so a reader of BestFitLineResultSets never sees old and new
			// non-reference results at once.
			lock (scatterplotDataSetsLock)
			{
				RemoveDisplaySetBestFitLineResultSets(displaySet.InstanceIdentifier);
				bestFitLineResultSets.AddRange(newBestFitLineResultSets);
			}
		}

		private void DeleteReferenceLineResultSet(Guid parameterSetIdentifier)
		{
			lock (scatterplotDataSetsLock)
			{
				// Removes every result tied to this parameter set, whichever display set produced
				// it.
				for (var index = bestFitLineResultSets.Count - 1; index >= 0; index--)
				{
					var renderDetail = bestFitLineResultSets[index];
					if (renderDetail.BestFitLineParameterSetIdentifier == parameterSetIdentifier)
					{
						bestFitLineResultSets.RemoveAt(index);
					}
				}
			}
		}

		private static void GetFilteredDataPoints(IList<Point> dataPoints, bool limitX, double xMin, double xMax, bool limitY,
			double yMin, double yMax, IBestFit bestfit)
		{
			// Picks one of four loops, so the fit only sees points inside the enabled axis limits;
			// with neither limit enabled, every point is added.
			if (limitX)
			{
				if (limitY)
				{
					ApplyFilterToDataPointsOnBothAxes(dataPoints, xMin, xMax, yMin, yMax, bestfit);
				}
				else
				{
					ApplyFilterToDataPointsOnXAxis(dataPoints, xMin, xMax, bestfit);
				}
			}
			else
			{
				if (limitY)
				{
					ApplyFilterToDataPointsOnYAxis(dataPoints, yMin, yMax, bestfit);
				}
				else
				{
					foreach (var datapoint in dataPoints)
					{
						bestfit.AddSample(datapoint.X, datapoint.Y);
					}
				}
			}
		}

		private void HandleScatterplotColorChanged(object sender, EventArgs e)
		{
			var parameterStatistic = (IScatterplotDisplaySet)sender;
			// Rebuilds only the display set that raised the event.
			UpdateScatterplotForDisplaySet(parameterStatistic.InstanceIdentifier);
		}

		private void HandleScatterplotParameterDisplaySetParametersChanged(object sender, IdentifierEventArgs<Guid> e)
		{
			var displaySet = (IScatterplotDisplaySet)sender;

			// The rebuild runs first; then, if fewer than two parameters remain, every result for
			// this display set, reference ones included, has its coefficients emptied in place.
			UpdateScatterplotForDisplaySet(displaySet.InstanceIdentifier);

			lock (scatterplotDataSetsLock)
			{
				if (displaySet.ParameterCount >= 2)
				{
					return;
				}

				foreach (var bestFitLineResultSet in bestFitLineResultSets)
				{
					if (bestFitLineResultSet.DisplaySetIdentifier == displaySet.InstanceIdentifier)
					{
						((BestFitLineResultSet)bestFitLineResultSet).Coefficients = Array.Empty<double>();
					}
				}
			}
		}

		private void HandleZoomChanged(object sender, EventArgs eventArgs)
		{
			// A zoom change alters every display set's pixel mapping, so all of them are rebuilt.
			UpdateScatterplotsForAllDisplaySets();
		}

		private static float[] NormalizeParameterDataForDisplay(IParameterController parameter, double[] data, int length,
			double normalizedMinimum, double normalizedMaximum, double zoomMinimum, double zoomMaximum)
		{
			// zoomMinimum and zoomMaximum serve as interpolation positions between the parameter's
			// display minimum and maximum, and the resulting values become the source range mapped
			// onto normalizedMinimum..normalizedMaximum.
			var adjustMin = ExtendedMath.Lerp(parameter.DisplayMinimum, parameter.DisplayMaximum, zoomMinimum);
			var adjustMax = ExtendedMath.Lerp(parameter.DisplayMinimum, parameter.DisplayMaximum, zoomMaximum);

			return Normalization.NormalizeToDeviceCoords(data, length, adjustMin, adjustMax, normalizedMinimum, normalizedMaximum);
		}

		private void OnScatterplotDataSetUpdated(Guid instanceIdentifier)
		{
			// Handlers run on the calling thread before UpdateScatterplotForDisplaySet returns.
			ScatterplotDataSetUpdated?.Invoke(this, new ScatterplotDataSetUpdatedEventArgs(instanceIdentifier));
		}

		private void SubscribeToEventsOn(IScatterplotDisplaySet parameterDisplaySet)
		{
			// These two subscriptions must stay in step with the removals in
			// UnsubscribeFromEventsOn, or handlers stay attached after a display set is removed.
			parameterDisplaySet.ParameterRemoved += HandleScatterplotParameterDisplaySetParametersChanged;
			parameterDisplaySet.ColorChanged += HandleScatterplotColorChanged;
		}

		private void UnsubscribeFromEventsOn(IScatterplotDisplaySet parameterDisplaySet)
		{
			parameterDisplaySet.ParameterRemoved -= HandleScatterplotParameterDisplaySetParametersChanged;
			parameterDisplaySet.ColorChanged -= HandleScatterplotColorChanged;
		}

		private void UnsubscribeFromEventsOnParameterDisplaySet(Guid instanceIdentifier)
		{
			// Looks the display set up through the model, because this class keeps only its
			// identifier.
			if (displayModel.TryGetScatterplot(instanceIdentifier, out var scatterplotRenderDetails) == false)
			{
				logger.Error("Failed to find scatterplot for identifier " + instanceIdentifier);
				return;
			}

			UnsubscribeFromEventsOn(scatterplotRenderDetails.DisplaySet);
		}

		/// <summary>
		/// Raw parameter values of one accepted sample, used only as fit input.
		/// </summary>
		private struct Point
		{
			public double X;
			public double Y;
		}

		private readonly IBestFitFactory bestFitFactory;
		/// <summary>
		/// Fit results for all display sets. Each entry carries its display set and parameter set
		/// identifiers, and reference entries can outlive both rebuilds and the removal of their
		/// display set.
		/// </summary>
		private readonly List<IBestFitLineResultSet> bestFitLineResultSets = new List<IBestFitLineResultSet>();
		private readonly IDisplayBorder border;
		/// <summary>
		/// Scratch list refilled by each build and read by GetCurrentSampleSetCoefficients; every
		/// display set shares it, and it is not guarded by the lock.
		/// </summary>
		private readonly List<Point> currentDataPoints = new List<Point>();

		private readonly IScatterplotDisplayModel displayModel;
		private readonly ILogger logger;
		private readonly IManagedScatterplotDataSetCache managedScatterplotDataSetCache;
		/// <summary>
		/// One AddRef handle per added display set, keeping its current data set referenced; an
		/// entry here is what lets updates for that identifier be stored.
		/// </summary>
		private readonly Dictionary<Guid, IDisposable> scatterplotDataSetHandles = new Dictionary<Guid, IDisposable>();
		private readonly Dictionary<Guid, IManagedScatterplotDataSet> scatterplotDataSets =
			new Dictionary<Guid, IManagedScatterplotDataSet>();
		/// <summary>
		/// Guards the dictionaries and the fit result list; every member that touches them takes
		/// this same lock object.
		/// </summary>
		private readonly object scatterplotDataSetsLock = new object();
		private readonly IZoomController zoomController;
	}
}
