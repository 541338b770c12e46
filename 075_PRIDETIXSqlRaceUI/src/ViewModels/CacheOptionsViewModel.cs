/*
 * Edits cache settings in a dialog. The constructor copies the stored size and flush time into
 * fields, and the validated properties change them. GetSettings builds a new CacheSettings from
 * whatever the fields hold when it is called.
 */
using System;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.UI.Mvvm;
using PRIDETIX.SqlRace.UI.Mvvm.Validation;

namespace PRIDETIX.SqlRace.UI.ViewModels
{
    internal class CacheOptionsViewModel : DialogViewModelBase<CacheOptionsViewModel>
    {
        private int cacheSize;
        private int maximumTimeInMemory;

        public CacheOptionsViewModel(CacheSettings settings)
        {
            // OK sets DialogResult to true, and can run only while the base class reports the view
            // model valid and without pending errors.
            OkCommand = new RelayCommand<object>(o => DialogResult = OkCommandExecute(), o => IsValid && !HasErrors);

            // Writes the fields directly, so no change notification or validation runs during
            // construction.
            cacheSize = settings.CacheSize;
            maximumTimeInMemory = settings.MaximumTimeInMemoryBeforeFlushingInSeconds;
        }

        /// <summary>
        /// Values below 100 fail validation. The equality check in the setter skips the
        /// notification when the same value is assigned again.
        /// </summary>
        [Required(ErrorMessage = "Please enter required cache size in MB.")]
        [Range(100, Int32.MaxValue, ErrorMessage = "Please enter an integer value greater than 100")]
        public int CacheSize
        {
            get => cacheSize;
            set
            {
                if (cacheSize != value)
                {
                    cacheSize = value;
                    OnPropertyChanged(() => CacheSize);
                }
            }
        }

        [Required(ErrorMessage = "Please enter maximum time data should remain in memory before flushing (in seconds).")]
        [Range(10, Int32.MaxValue, ErrorMessage = "Please enter an integer value greater than 10")]
        public int MaximumTimeInMemory
        {
            get => maximumTimeInMemory;
            set
            {
                if (maximumTimeInMemory != value)
                {
                    maximumTimeInMemory = value;
                    OnPropertyChanged(() => MaximumTimeInMemory);
                }
            }
        }

        /// <summary>
        /// Reads the fields rather than rechecking them, so the last assigned values are returned
        /// whether or not they passed validation.
        /// </summary>
        public CacheSettings GetSettings() => new (cacheSize, maximumTimeInMemory);

        private bool? OkCommandExecute() => true;
    }
}
