/*
 * Plays alarm audio in two ways: a system exclamation sound plays at once, and spoken text is
 * queued and spoken one message at a time. Every change to the text queue runs as a work-queue
 * processor. A play request adds the message unless that alarm is already speaking or waiting. The
 * long-running "process next" item then dequeues one message and starts asynchronous speech. When
 * speech ends, the synthesizer's completion event clears the current alarm, asks for the next
 * message if any remain, and closes the long-running item. The synthesizer is created lazily on
 * first use and is disposed only if it was created.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.Alarm.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;

namespace ZenteRix.Plugins.Alarm.Services
{
    internal sealed class AudioService : WorkQueueUpdateableBase, IAudioService
    {
        /// <summary>
        /// These ids are new in each process and serve only as keys for the processors registered
        /// in OnRegisterProcessors.
        /// </summary>
        private static readonly Guid RequestAudioMessageId = Guid.NewGuid();
        private static readonly Guid ProcessNextAudioMessageId = Guid.NewGuid();
        private static readonly Guid ProcessAudioMessageCompletedId = Guid.NewGuid();

        private readonly Lazy<IAlarmSpeechSynthesizerService> lazySpeechSynthesizer;
        private readonly ILogger logger;
        private readonly Queue<(Guid, string)> queuedMessages = new Queue<(Guid, string)>();
        /// <summary>
        /// The alarm whose text is being spoken, or Guid.Empty when nothing is.
        /// </summary>
        private Guid currentAudioMessageAlarmId = Guid.Empty;

        public AudioService(IAlarmSpeechSynthesizerServiceFactory alarmSpeechSynthesizerServiceFactory,
            IComponentResolver componentResolver,
            ILogger logger)
            : base(componentResolver)
        {
            // Subscribing inside the factory lambda ties the completion handler to the one
            // synthesizer instance, so disposal can detach it.
            lazySpeechSynthesizer = new Lazy<IAlarmSpeechSynthesizerService>(() =>
            {
                var alarmSpeechSynthesizerService = alarmSpeechSynthesizerServiceFactory.Create();
                alarmSpeechSynthesizerService.SpeakCompleted += HandleSpeechSynthesizerSpeakCompleted;
                return alarmSpeechSynthesizerService;
            });
            this.logger = logger;
            InitialiseUpdateable(true);
        }

        private IAlarmSpeechSynthesizerService SpeechSynthesizer => lazySpeechSynthesizer.Value;

        public void PlaySoundEffect()
        {
            SystemSounds.Exclamation.Play();
        }

        public void PlayTextToSpeech(Guid alarmDefinitionId, string stringToPlay)
        {
            // Null or empty text is dropped without queueing anything.
            if (string.IsNullOrEmpty(stringToPlay))
            {
                return;
            }

            WorkQueue.Enqueue(RequestAudioMessageId, (alarmDefinitionId, stringToPlay));
        }

        protected override void OnDisposeManagedResources()
        {
            // Make sure to clean up our client if we've used it.
            if (lazySpeechSynthesizer.IsValueCreated)
            {
                SpeechSynthesizer.SpeakCompleted -= HandleSpeechSynthesizerSpeakCompleted;
                SpeechSynthesizer.Dispose();
            }

            base.OnDisposeManagedResources();
        }

        protected override void OnRegisterProcessors()
        {
            WorkQueue.AddProcessor<(Guid, string)>(RequestAudioMessageId, (_, item) =>
            {
                QueueAudioMessage(item);
            });

            WorkQueue.AddProcessor(ProcessAudioMessageCompletedId, _ =>
            {
                ProcessAudioMessageCompleted();
            });

            WorkQueue.AddLongRunningProcessor(ProcessNextAudioMessageId, _ =>
            {
                ProcessNextAudioMessage();
            });
        }

        /// <summary>
        /// Deduplicates by alarm id, not by text. If alarm A is speaking and A is requested again,
        /// or B is already waiting and B is requested again, the request is dropped and the earlier
        /// text is kept.
        /// </summary>
        private void EnsureAudioMessageIsCurrentlyActiveOrQueued((Guid Guid, string) audioMessage)
        {
            var (guid, _) = audioMessage;
            var notInProgress = !currentAudioMessageAlarmId.Equals(guid);
            var notQueued = queuedMessages.All(x => x.Item1 != audioMessage.Guid);

            if (notInProgress && notQueued)
            {
                queuedMessages.Enqueue(audioMessage);
            }
        }

        private void HandleSpeechSynthesizerSpeakCompleted(object sender, EventArgs args)
        {
            // The item that clears the current id is queued before the next play request, so the
            // finished alarm no longer counts as in progress when the next one starts. Only then
            // is the long-running item that started this speech marked completed.
            WorkQueue.Enqueue(ProcessAudioMessageCompletedId);
            RequestNextAudioMessageBePlayed();
            WorkQueue.LongRunningWorkCompleted(ProcessNextAudioMessageId);
        }

        private void QueueAudioMessage((Guid, string) audioMessage)
        {
            // Only a request that finds the list empty schedules a play item. While messages are
            // waiting, the completion handler schedules the next one.
            if (!queuedMessages.Any())
            {
                WorkQueue.Enqueue(ProcessNextAudioMessageId);
            }

            EnsureAudioMessageIsCurrentlyActiveOrQueued(audioMessage);
        }

        private void ProcessAudioMessageCompleted()
        {
            currentAudioMessageAlarmId = Guid.Empty;
        }

        private void ProcessNextAudioMessage()
        {
            // With nothing queued, the long-running item is closed at once, because no completion
            // event will arrive to close it.
            if (!queuedMessages.Any())
            {
                WorkQueue.LongRunningWorkCompleted(ProcessNextAudioMessageId);
                logger.Error("Unexpected call to process next audio alarm when none are queued.");
                return;
            }

            // The long-running item stays open after SpeakAsync returns, and
            // HandleSpeechSynthesizerSpeakCompleted closes it when speech ends.
            var (guid, message) = queuedMessages.Dequeue();
            currentAudioMessageAlarmId = guid;
            SpeechSynthesizer.SpeakAsync(message);
        }

        private void RequestNextAudioMessageBePlayed()
        {
            if (queuedMessages.Any())
            {
                WorkQueue.Enqueue(ProcessNextAudioMessageId);
            }
        }
    }
}
