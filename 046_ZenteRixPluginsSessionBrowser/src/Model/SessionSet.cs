/*
 * Describes a numbered session set whose colour is chosen from the system colour table by cycling
 * through it, and which can raise property change notifications.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.SessionBrowser.Model
{
    internal sealed class SessionSet : INotifyPropertyChanged
    {
        public SessionSet(int setNumber)
        {
            // Set numbers are one-based, so zero and negative numbers are rejected.
            if (setNumber < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(setNumber));
            }

            SetNumber = setNumber;
            // Shifts to zero-based and wraps, so set 1 takes the first colour and set Length+1
            // takes it again.
            var index = (setNumber - 1) % AtlasColors.AtlasSystemColours.Length;
            Color = AtlasColors.AtlasSystemColours[index];
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public AtlasColor Color { get; }

        public int SetNumber { get; }
        public string Header => $"Set {SetNumber}";

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
