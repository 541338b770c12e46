using System;
using System.Speech.Synthesis;
using ZenteRix.Api.Core.System;
using ZenteRix.Plugins.Alarm.Interfaces;

namespace ZenteRix.Plugins.Alarm.Services
{
    /// <summary>
    /// Service for handling Speech Synthesis that is used for voice alerts that is tied to the lifetime of the service 
    /// </summary>
    internal sealed class AlarmSpeechSynthesizerService : DisposableBase, IAlarmSpeechSynthesizerService
    {
        private readonly SpeechSynthesizer speechSynthesizer;

        public AlarmSpeechSynthesizerService()
        {
            this.speechSynthesizer = new SpeechSynthesizer();
            // The handler is detached again on dispose so the synthesizer holds no reference back
            // to this service.
            this.speechSynthesizer.SpeakCompleted += this.HandleSpeakCompleted;
        }

        public event EventHandler SpeakCompleted;

        /// <summary>
        /// Calls SpeechSynthesizer.SpeakAsync
        /// </summary>
        /// <param name="message">the message to speak</param>
        public void SpeakAsync(string message)
        {
            // Returns immediately; SpeakCompleted fires later when this message finishes,
            // re-raised with this service as sender.
            this.speechSynthesizer.SpeakAsync(message);
        }

        /// <inheritdoc />
        protected override void OnDisposeManagedResources()
        {
            // Unsubscribe before disposing so no completion event reaches a disposed service.
            this.speechSynthesizer.SpeakCompleted -= this.HandleSpeakCompleted;
            this.speechSynthesizer.Dispose();
        }

        private void HandleSpeakCompleted(object sender, SpeakCompletedEventArgs args)
        {
            this.SpeakCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
