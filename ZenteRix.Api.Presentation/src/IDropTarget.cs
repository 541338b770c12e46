namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Where in a view model a drop lands (given by views that drop onto a part of the view model).
    /// </summary>
    public interface IDropTarget
    {
    }
}
