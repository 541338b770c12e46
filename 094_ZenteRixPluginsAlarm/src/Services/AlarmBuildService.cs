/*
 * Queues alarm definitions and turns each into a validated, built function, recording the result
 * on an AlarmInfo in the shared info store. EnqueueBuild pushes a definition to the base class,
 * and OnProcess receives definitions as batches and builds each one in turn. A build moves the
 * AlarmInfo's BuildStatus from Pending to Failed, Validated or Built. DeleteBuild removes only the
 * function from the function service and leaves the stored AlarmInfo as it is.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Work;
using ZenteRix.Platform.Diagnostics;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Services
{
	/// <summary>
	/// A queuing service for building alarms.
	/// </summary>
	internal sealed class AlarmBuildService : BatchProcessingUpdateableBase<AlarmDefinition>, IAlarmBuildService
	{
		private readonly IAlarmFunctionFactory alarmFunctionFactory;
		private readonly IAlarmInfoStore alarmInfoStore;
		private readonly IAlarmParameterService alarmParameterService;
		private readonly ILogger logger;
		private readonly IAtlasMetrics atlasMetrics;
		/// <summary>
		/// Read only through FunctionService, so the value is first resolved on the first delete or
		/// build, not in the constructor.
		/// </summary>
		private readonly Lazy<IFunctionService> functionServiceLazy;

		public AlarmBuildService(IComponentResolver componentResolver, Lazy<IFunctionService> functionServiceLazy, IAlarmInfoStore alarmInfoStore,
			IAlarmParameterService alarmParameterService, IAlarmFunctionFactory alarmFunctionFactory, ILogger logger, IAtlasMetrics atlasMetrics)
			: base(componentResolver, TimeSpan.FromMilliseconds(250), null)
		{
			this.functionServiceLazy = functionServiceLazy;
			this.alarmInfoStore = alarmInfoStore;
			this.alarmParameterService = alarmParameterService;
			this.alarmFunctionFactory = alarmFunctionFactory;
			this.logger = logger;
			this.atlasMetrics = atlasMetrics;
		}

		private IFunctionService FunctionService => functionServiceLazy.Value;

		/// <summary>
		/// Deletes an <see cref="AlarmDefinition" />'s build.
		/// </summary>
		/// <param name="alarmDefinition">The alarm definition.</param>
		public void DeleteBuild(AlarmDefinition alarmDefinition)
		{
			// Returns without action when the definition has no stored info or its info holds no
			// function definition.
			if (!alarmInfoStore.TryGetByAlarmDefinition(alarmDefinition, out var alarmInfo))
			{
				return;
			}

			if (alarmInfo.FunctionDefinition == null)
			{
				return;
			}

			FunctionService.RemoveFunction(alarmInfo.FunctionDefinition);
		}

		/// <summary>
		/// Adds an <see cref="AlarmDefinition" /> to be built.
		/// </summary>
		/// <param name="alarmDefinition">The alarm definition.</param>
		public void EnqueueBuild(AlarmDefinition alarmDefinition)
		{
			Push(alarmDefinition);
		}

		protected override void OnProcess(IReadOnlyList<AlarmDefinition> batch)
		{
			// The stopwatch wraps the metric timer block, so the logged time covers the same
			// builds; 40 definitions taking 0.5 s log "Initialized: 40 in 0.5s".
			var stopwatch = Stopwatch.StartNew();
			using (atlasMetrics.GetMetricTimer(MetricDefinitions.BuildAlarmsBatch, null, $"BatchCount:{batch.Count}"))
			{
				foreach (var alarmDefinition in batch)
				{
					BuildAlarm(alarmDefinition);
				}
			}

			var seconds = stopwatch.Elapsed.TotalSeconds;
			logger.Information($"Alarms: Initialized: {batch.Count} in {seconds}s");
		}

		private void BuildAlarm(AlarmDefinition alarmDefinition)
		{
			// A new AlarmInfo is added to the store before its status is set, so the store's
			// property-change subscription is already in place.
			if (!alarmInfoStore.TryGetByAlarmDefinition(alarmDefinition, out var alarmInfo))
			{
				alarmInfo = new AlarmInfo(alarmDefinition);
				alarmInfoStore.Add(alarmInfo);
			}

			alarmInfo.BuildStatus = AlarmBuildStatus.Pending;
			if (TryCreateFunctionDefinition(alarmInfo, out var functionDefinition))
			{
				// First() throws when the built function has no output parameters.
				alarmInfo.ParameterIdentifier = functionDefinition.OutputParameterDefinitions.First().Identifier;
				alarmInfo.BuildStatus = AlarmBuildStatus.Validated;
				// With no refreshed alarm parameters the status stays Validated; a count of 0
				// returns here, while a count of 3 reaches Built.
				if (alarmParameterService.RefreshAlarmParameters(alarmInfo).Count == 0)
				{
					return;
				}

				alarmInfo.BuildStatus = AlarmBuildStatus.Built;
			}
			else
			{
				alarmInfo.BuildStatus = AlarmBuildStatus.Failed;
			}
		}

		private bool TryCreateFunctionDefinition(AlarmInfo alarmInfo, out IFunctionDefinition functionDefinition)
		{
			functionDefinition = alarmFunctionFactory.CreateFunctionDefinition(alarmInfo);
			// A null from the factory skips validation and counts as a failure.
			return functionDefinition != null && ValidateAndBuildFunctionDefinition(functionDefinition) != null;
		}

		private IFunctionDefinition ValidateAndBuildFunctionDefinition(IFunctionDefinition functionDefinition)
		{
			// Three checks stop at the first one with errors and log only its first error:
			// validation errors, then build errors inside the validation result, then errors from
			// BuildFunction. Success returns the same object, so callers test only for null.
			var results = FunctionService.Validate(functionDefinition);
			if (results.Errors.Count > 0)
			{
				logger.Warning("Failed to validate " + functionDefinition.Name + ", error was " + results.Errors.First().ErrorText);
				return null;
			}

			if (results.BuildResults.Errors.Count > 0)
			{
				logger.Warning("Failed to build " + functionDefinition.Name + ", error was " + results.BuildResults.Errors.First().ErrorText);
				return null;
			}

			var buildResults = FunctionService.BuildFunction(functionDefinition);
			if (buildResults.Errors.Count > 0)
			{
				logger.Warning("Failed to build " + functionDefinition.Name + ", error was " + buildResults.Errors.First().ErrorText);
				return null;
			}

			return functionDefinition;
		}
	}
}
