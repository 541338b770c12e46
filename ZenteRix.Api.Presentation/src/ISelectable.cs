namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Something the user can select.
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
