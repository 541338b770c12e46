namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// One line of the distribution progress log shown in the grid.
    /// </summary>
    internal class EventData
    {
        public string Message { get; set; }
    }
}
