namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// Provides a current session timeline view, and also allows the view to be modified
    /// </summary>
    public interface ISessionTimelineViewController : ISessionTimelineViewProvider
    {
        /// <summary>
        /// The point of interest
        /// </summary>
        void SetPoint(long point);

        /// <summary>
        /// Modify the timeline range
        /// </summary>
        void SetRange(long start, long end);

        /// <summary>
        /// Forcibly resets all elements of the controller and re-runs the event that lets subscribers know changes have been applied to the newly constructed timeline view.
        /// </summary>
        void Update();
    }
}
