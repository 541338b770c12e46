namespace ZenteRix.Host.Interfaces.Presentation;

/// <summary>
/// Text shown in the About window.
/// </summary>
internal interface IAboutWindowViewModel
{
    string AtlasProductVersion { get; }
    string Copyright { get; }
    string DotNetVersion { get; }
    string ProductName { get; }
    string SqlRaceProductVersion { get; }
    string Website { get; }
}
