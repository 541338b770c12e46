/*
 * Copies configuration read from session files into configuration sets and attaches them to the
 * owning Session. Work is either queued on an async action processor, started in the constructor
 * with ProcessConfigurationFromFile as its handler, or run at once on the caller's thread through
 * ProcessFileSessionConfiguration and CheckSessionConfigurationProcessed. Every route ends in
 * CreateAndAddConfigurationSet, which holds one lock while it walks a file's configurations and
 * raises step, error and created events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SELNEVO.Core;
using SELNEVO.RDA.Serialization.PulDeserialization;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Common.Threading;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
	internal sealed class FileSessionProcessor
		: IFileSessionProcessor
	{
		/// <summary>
		/// Shared by every processing run; its SessionId is set per run, so it is used only inside
		/// configurationSetLock.
		/// </summary>
		private readonly IConfigurationSetManager configurationSetManager;
		private readonly IAsyncActionProcessor<KeyValuePair<Session, FileSessionSummary>> actionProcessor;
		private bool disposed;

		// We need to include a way to prevent collisions that happen when checkconfiguration processes are kicked off in rapid succession
		private readonly object configurationSetLock = new object();

		public FileSessionProcessor(IAsyncActionProcessor<KeyValuePair<Session, FileSessionSummary>> actionProcessor) 
			: this(actionProcessor, new ConfigurationSetManager())
		{
		}

		internal FileSessionProcessor(IAsyncActionProcessor<KeyValuePair<Session, FileSessionSummary>> actionProcessor, IConfigurationSetManager configurationSetManager)
		{
			this.configurationSetManager = configurationSetManager;
			this.actionProcessor = actionProcessor;
			// The processor starts consuming queued items right away on the default scheduler, so
			// items can be handled as soon as they are added.
			this.actionProcessor.Run(ProcessConfigurationFromFile, System.Threading.Tasks.TaskScheduler.Default);
		}

		public event EventHandler<FileSessionConfigurationCreatedEventArgs> OnFileSessionConfigurationCreatedEvent;
		public event EventHandler<FileSessionConfigurationProcessingStepEventArgs> OnFileSessionConfigurationProcessingStepEvent;
		public event EventHandler<FileSessionConfigurationProcessingErrorEventArgs> OnFileSessionConfigurationProcessingErrorEvent;

		public void Dispose()
		{
			Dispose(true);
		}

		public void ProcessFileSessionConfiguration(Session session, FileSessionSummary fileSessionSummary)
		{
			// Runs on the caller's thread with no cancellation, bypassing the queue.
			ProcessConfigurationFromFile(new KeyValuePair<Session, FileSessionSummary>(session, fileSessionSummary), CancellationToken.None);
		}

		public void QueueFileSessionSummaryForConfigurationProcessing(Session session, FileSessionSummary fileSessionSummary)
		{
			actionProcessor.Add(new KeyValuePair<Session, FileSessionSummary>(session, fileSessionSummary));
		}

		public void CheckSessionConfigurationProcessed(SessionKey key)
		{
			// Takes a still-queued item for this key out of the queue and processes it now on the
			// caller's thread; when nothing matches, the default pair comes back and nothing is
			// done.
			var sessionConfigurationToProcess = actionProcessor.Remove(x => x.Key.Key == key);
			if (sessionConfigurationToProcess.Equals(default(KeyValuePair<Session, FileSessionSummary>)))
			{
				return;
			}
			ProcessConfigurationFromFile(sessionConfigurationToProcess, CancellationToken.None);
		}

		private void CreateAndAddConfigurationSet(Session session, IEnumerable<ISessionConfiguration> sessionConfigurations, string filePath)
		{
			// Parsed before the lock is taken; it is used only for the existence check.
			var connectionInformation = ConnectionStringParser.GetConnectionInformation(session.SessionContext.ConnectionString);
			// Need to lock this call so that certain operations that check for the existance of and/or conditionally uses
			// configuration sets do not collide when running processes in parallel.
			lock (configurationSetLock)
			{
				// The manager is shared, so its session id is set inside the lock for this run.
				configurationSetManager.SessionId = session.Id;
				Log.Debug("Processing Configuration for [{0}:{1}], {2}", session.Key, session.Identifier, filePath);
				// Listed once so the total in the progress messages is fixed.
				var configurationsArray = sessionConfigurations.ToArray();
				for(int configurationIndex = 0;  configurationIndex < configurationsArray.Length;  configurationIndex ++)
				{
					var sessionConfiguration = configurationsArray[configurationIndex];
					try
					{
						// A set that already exists is reused by the session and nothing is
						// created; the continue also skips the step event for that configuration.
						if (configurationSetManager.Exists(connectionInformation, sessionConfiguration.Identifier))
						{
							Log.Debug("FileSessionProcessor.CreateAndAddConfigurationSet: {0} Exists", sessionConfiguration.Identifier);
							session.UseLoggingConfigurationSet(sessionConfiguration.Identifier);
							continue;
						}

						// Keyed by event type, so each type is raised at most once for this set.
						var eventsFired = new Dictionary<SessionEventType, SessionEventInformation>();
						Log.Debug("FileSessionProcessor.CreateAndAddConfigurationSet: {0}", sessionConfiguration.Identifier);
						var configSet = configurationSetManager.Create(session.ConnectionString, sessionConfiguration.Identifier, true);
						configSet.OwnerId = sessionConfiguration.OwnerId;
						if (sessionConfiguration.ApplicationGroups != null)
						{
							foreach (var applicationGroup in sessionConfiguration.ApplicationGroups)
							{
								configSet.AddGroup(applicationGroup);
								if (applicationGroup.ApplicationId != null && applicationGroup.ApplicationId != null)
								{
									// For a group with an application id, an unlock list for that
									// id is tried first; if it is added, continue moves to the
									// next group and the checksum content is not used, while a
									// failed add is logged and falls through to the checksum
									// route.
									if (sessionConfiguration.UnlockLists != null)
									{
										ParameterUnlockList parameterUnlockList;
										if (sessionConfiguration.UnlockLists.TryGetValue(applicationGroup.ApplicationId.Value, out parameterUnlockList))
										{
											try
											{
												session.AddUnlockList(parameterUnlockList);
												continue;
											}
											catch (System.Exception exception)
											{
												Log.Error("Error in CreateAndAddConfigurationSet: session.AddUnlockList; {0}, {1}", exception.Message, exception.StackTrace);
											}
										}
									}
									if (sessionConfiguration.Checksums != null)
									{
										string checksumFileContent;
										if (sessionConfiguration.Checksums.TryGetValue(applicationGroup.ApplicationId.Value, out checksumFileContent))
										{
											try
											{
												session.AddUnlockList(checksumFileContent, applicationGroup.ApplicationId.Value);
											}
											catch (System.Exception exception)
											{
												Log.Error("Error in CreateAndAddConfigurationSet: session.AddUnlockList; {0}, {1}", exception.Message, exception.StackTrace);
											}
										}
									}
								}
							}
						}
						// Each remaining section is added only when present; absent sections are
						// skipped.
						if (sessionConfiguration.ParameterGroups != null)
						{
							configSet.AddParameterGroups(sessionConfiguration.ParameterGroups);
						}
						if (sessionConfiguration.Conversions != null)
						{
							configSet.AddConversions(sessionConfiguration.Conversions);
						}
						if (sessionConfiguration.ErrorDefinitions != null)
						{
							configSet.AddErrorDefinitions(sessionConfiguration.ErrorDefinitions);
						}
						if (sessionConfiguration.EventDefinitions != null)
						{
							configSet.AddEventDefinitions(sessionConfiguration.EventDefinitions);
						}
						if (sessionConfiguration.Channels != null)
						{
							configSet.AddChannels(sessionConfiguration.Channels);
						}
						if (sessionConfiguration.Parameters != null)
						{
							configSet.AddParameters(sessionConfiguration.Parameters);
						}
						configSet.Commit(null); // force commit so we can build up event list to fire atomically for each config set, to prevent calling twice and thus duplicating events if another config set is created
						Log.Debug("FileSessionProcessor.CreateAndAddConfigurationSet Commit: {0}", sessionConfiguration.Identifier);
						session.BuildEventListToFire(eventsFired, configSet);
						// Events are raised only after the commit, one per event type collected
						// for this set.
						eventsFired.ForEach(x => x.Value.RaiseConfigurationEvent());
					}
					catch (System.Exception exception)
					{
						// A failure in one configuration is logged and reported as an error event,
						// and the loop goes on with the next configuration.
						Log.Error("Error in CreateAndAddConfigurationSet processing {0}; {1}, {2}, {3}", sessionConfiguration.Identifier, filePath, exception.Message, exception);
						RaiseOnFileSessionConfigurationProcessingErrorEvent(session.Key, filePath,
															 "Error processing configuration " + sessionConfiguration.Identifier,
															 sessionConfiguration.Identifier);
					}
					// The step is the zero-based index while the message is one-based: the first
					// of three configurations reports step 0 and "Processed configuration 1/3".
					RaiseOnFileSessionConfigurationProcessingStepEvent(session.Key, filePath, configurationIndex, configurationsArray.Length, $"Processed configuration {configurationIndex+1}/{configurationsArray.Length}");
				}
				// Raised once per call after the loop, even when some configurations failed.
				RaiseOnFileSessionConfigurationCreatedEvent(session.Key, filePath);

				Log.Debug("Completed Processing Configuration for [{0}:{1}], {2}", session.Key, session.Identifier, filePath);
			}
		}

		private void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls do nothing; the first one also disposes the
			// action processor started in the constructor.
			if (disposed)
				return;

			disposed = true;

			if (disposing)
			{
				actionProcessor.Dispose();
			}
		}

		/// <summary>
		/// The cancellation token is not consulted, so a started run always goes to completion.
		/// </summary>
		private void ProcessConfigurationFromFile(KeyValuePair<Session, FileSessionSummary> fileSessionSummaryToProcess, CancellationToken cancellationToken)
		{
			Log.Debug("FileSessionProcessor.ProcessConfigurationFromFile: {0}",fileSessionSummaryToProcess.Value.Identifier);
			// Relies on the summary carrying the loader it was read with, as FileSessionLoader
			// sets it; a null configuration result means nothing is created and no events are
			// raised.
			var sessionConfigurations = fileSessionSummaryToProcess.Value.SessionLoader.LoadSessionConfiguration();

			if (sessionConfigurations != null)
				CreateAndAddConfigurationSet(fileSessionSummaryToProcess.Key, sessionConfigurations, fileSessionSummaryToProcess.Value.FileSessionPath);
		}

		private void ProcessSessionDataItems(Session session, IEnumerable<SessionDataItem> sessionDataItems)
		{
			session.Items.AddNoEvent(sessionDataItems);
		}

		private async Task ProcessSessionDataItemsAsync(Session session, IEnumerable<SessionDataItem> sessionDataItems)
		{
			await Task.Run(() => ProcessSessionDataItems(session, sessionDataItems));
		}

		private void ProcessRetrievedLaps(Session session, IEnumerable<Lap> laps)
		{
			session.LapCollectionInternal.Add(laps);
		}

		private async Task ProcessRetrievedLapsAsync(Session session, IEnumerable<Lap> laps)
		{
			await Task.Run(() => ProcessRetrievedLaps(session, laps));
		}
		/// <summary>
		/// The three raise helpers wrap their arguments in event args and raise the event with this
		/// processor as sender.
		/// </summary>
		private void RaiseOnFileSessionConfigurationCreatedEvent(SessionKey sessionKey, string filePath)
		{
			OnFileSessionConfigurationCreatedEvent.SafeInvoke(this, new FileSessionConfigurationCreatedEventArgs(sessionKey, filePath));
		}

		private void RaiseOnFileSessionConfigurationProcessingStepEvent(SessionKey sessionKey, string filePath, int progressStep, int progressTotalSteps, string progressMessage)
		{
			OnFileSessionConfigurationProcessingStepEvent.SafeInvoke(this, new FileSessionConfigurationProcessingStepEventArgs(progressStep, progressTotalSteps, progressMessage, sessionKey, filePath));
		}

		private void RaiseOnFileSessionConfigurationProcessingErrorEvent(SessionKey sessionKey, string filePath, string errorMessage, string configurationSetId)
		{
			OnFileSessionConfigurationProcessingErrorEvent.SafeInvoke(this, new FileSessionConfigurationProcessingErrorEventArgs(errorMessage, configurationSetId, sessionKey, filePath));
		}
	}
}
