namespace ZenteRix.Plugins.Recorders.Common.SessionDetails
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Api.Presentation.ViewModels;

    /// <summary>
    /// The contract for the view model used to edit session details.
    /// </summary>
    public interface ISessionDetailsViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Trigerred when user changes session details type
        /// </summary>
        event EventHandler<SessionDetailsSource> SessionDetailsSourceChanged;
        /// <summary>
        /// Trigerred when user deletes session details from view, will be used to save session details
        /// </summary>
        event EventHandler<SessionDetail> SessionDetailDeleted;
        /// <summary>
        /// Trigerred when text is modified in the grid
        /// </summary>
        event EventHandler<SessionDetail> SessionDetailItemChanged;
        /// <summary>
        /// The row currently selected in the session details grid.
        /// </summary>
        SessionDetail SelectedSessionDetail { get; set; }

        SessionDetailsSource SelectedSessionDetailsSource { get; set; }
        /// <summary>
        /// list of available session details types
        /// </summary>
        IEnumerable<SessionDetailsSource> SessionDetailsSources { get; }
        /// <summary>
        /// Replaces the details shown in the view.
        /// </summary>
        void UpdateSessionDetails(IList<SessionDetail> sessionDetails);
        /// <summary>
        /// Returns the details the user changed, for saving.
        /// </summary>
        IList<SessionDetail> GetModifiedSessionDetails();
    }
}
