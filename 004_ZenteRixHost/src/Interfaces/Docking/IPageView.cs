namespace ZenteRix.Host.Interfaces.Docking;

/// <summary>
/// The view of a page: its dock site of displays, under the page's title.
/// </summary>
internal interface IPageView
{
    string Title { get; set; }
}
