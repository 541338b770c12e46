/*
 * Contract for the view model listing all session sets in an ObservableCollection, with commands
 * that create a set, remove one, remove every empty set, or clear all sessions and sets.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface ISessionSetsViewModel
    {
        ICommand NewSessionSetCommand { get; }

        ICommand RemoveAllEmptySetsCommand { get; }

        ICommand RemoveAllSessionsAndSetsCommand { get; }

        ICommand RemoveSessionSetCommand { get; }

        void SyncSets();

        ObservableCollection<ISessionSetViewModel> Sets { get; }
    }
}
