/*
 * A bindable row describing one USB logger bin file: its name, its full path, whether it is
 * selected for recording, and its processing progress. Every property setter goes through
 * SetField. SetField raises PropertyChanged only when the value actually changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZenteRix.Plugins.USBLoggerRecorder.Recorder
{
    internal class UsbLogBinFileInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private bool isSelected;
        private int progressPercentage;
        private bool isProgressVisible;
        private string fileName;
        private string filePath;

        public string FileName
        {
            get => fileName;
            set => SetField(ref fileName, value);
        }

        public string FilePath
        {
            get => filePath;
            set => SetField(ref filePath, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetField(ref isSelected, value);
        }

        public int ProgressPercentage
        {
            get => progressPercentage;
            set => SetField(ref progressPercentage, value);
        }

        public bool IsProgressVisible
        {
            get => isProgressVisible;
            set => SetField(ref isProgressVisible, value);
        }

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The new value is compared to the stored one with the default equality comparer. If they
        /// are equal, nothing is assigned, no event is raised and the method returns false.
        /// Otherwise it stores the value and raises PropertyChanged, named after the calling
        /// property through CallerMemberName.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
