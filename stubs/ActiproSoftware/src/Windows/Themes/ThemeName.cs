// Stand-in for ActiproSoftware.Windows.Themes.ThemeName (Actipro WPF controls): the names of the themes the callers choose; the host casts 7 for its MetroDark theme.
namespace ActiproSoftware.Windows.Themes
{
    public enum ThemeName
    {
        DustyOlive = 0,
        Dark = 1,
        MetroDark = 7
    }
}
