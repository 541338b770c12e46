using System.Windows;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Host.Interfaces.Docking;

namespace ZenteRix.Host.Views;

/// <summary>
/// Interaction logic for PageView.xaml
/// </summary>
internal partial class PageView : IPageView
{
    /// <summary>
    /// Plain storage with no change handler, unlike DisplayContainer, so setting the title sets no
    /// automation id.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(PageView),
        new PropertyMetadata(null));

    public PageView()
    {
        InitializeComponent();
        // Once the page shows, its displays that no saved layout opened are opened.
        Loaded += (sender, args) => (DataContext as ViewModels.PageViewModel)?.PageInitializedCommand.Execute(null);
    }

    public string Title
    {
        // Returns null when no title is set.
        get => GetValue(TitleProperty)?.ToString();
        set => SetValue(TitleProperty, value);
    }
}
