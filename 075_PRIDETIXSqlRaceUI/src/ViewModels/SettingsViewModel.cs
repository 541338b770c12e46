/*
 * Hosts a list of settings sections in one dialog and selects the first section when there is at
 * least one. The dialog counts as valid only when every section is valid. OK then asks each
 * section, in list order, to save its configuration and returns true.
 */
using PRIDETIX.SqlRace.UI.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIDETIX.SqlRace.UI.ViewModels
{
    internal class SettingsViewModel : DialogViewModelBase<SettingsViewModel>
    {
        private ISettingsUI selectedSection;

        public SettingsViewModel(string title, IEnumerable<ISettingsUI> settingsUis)
        {
            Title = title;

            OkCommand = new RelayCommand<object>(o => DialogResult = OkCommandExecute(), o => IsValid && !HasErrors);

            Sections = new ObservableCollection<ISettingsUI>(settingsUis);
            // Guards against an empty list, so First is never called on no sections and the
            // selection stays null.
            if (Sections.Count > 0)
            {
                SelectedSection = Sections.First();
            }
        }

        public string Title { get; private set; }

        public ObservableCollection<ISettingsUI> Sections { get; private set; }

        public ISettingsUI SelectedSection
        {
            get => selectedSection;
            set
            {
                selectedSection = value;
                OnPropertyChanged(() => SelectedSection);
            }
        }

        /// <summary>
        /// Overrides the base check so validity depends on the sections. An empty section list
        /// counts as valid, since Any finds no invalid section.
        /// </summary>
        public override bool IsValid => !Sections.Any(s => !s.IsValid);

        private bool? OkCommandExecute()
        {
            // Saves every section in list order before returning true. None is skipped, since OK
            // can only run while all sections are valid.
            foreach (ISettingsUI ui in Sections)
            {
                ui.SaveConfiguration();
            }

            return true;
        }
    }
}
