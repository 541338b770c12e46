/*
 * Represents one numbered on/off set within a group. Its display color is fixed, chosen from the
 * system palette by set number, and changes to Enabled raise a notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Presentation;
using static ZenteRix.Api.Core.AtlasColors;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class GroupSet : INotifyPropertyChanged
    {
        private bool enabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public GroupSet(int setNumber)
        {
            // Numbers below 1 are rejected; there is no upper bound here.
            if (setNumber < 1) throw new ArgumentOutOfRangeException(nameof(setNumber));
            // Goes through the setter, so a notification is raised, but no handler can be attached
            // yet during construction.
            this.Enabled = true;
            this.SetNumber = setNumber;
            // Wraps around the palette: with N colors, set 1 uses index 0, set N uses index N-1
            // and set N+1 uses index 0 again.
            var index = (setNumber - 1) % AtlasSystemColours.Length;
            this.Color = AtlasSystemColours[index];
        }

        public AtlasColor Color { get; }

        public bool Enabled
        {
            get => this.enabled;
            set
            {
                if (this.enabled == value) return;
                this.enabled = value;
                this.OnPropertyChanged();
            }
        }

        public int SetNumber { get; }

        /// <summary>
        /// Copies the number and Enabled, and the color is recomputed from the number so it
        /// matches; PropertyChanged handlers are not carried over.
        /// </summary>
        public GroupSet Clone()
        {
            return new GroupSet(this.SetNumber) { Enabled = this.Enabled };
        }

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
