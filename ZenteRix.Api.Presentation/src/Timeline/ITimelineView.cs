namespace ZenteRix.Api.Presentation.Timeline
{
    /// <summary>
    /// The master timeline view shown above the workbook.
    /// </summary>
    public interface ITimelineView
    {
    }
}
