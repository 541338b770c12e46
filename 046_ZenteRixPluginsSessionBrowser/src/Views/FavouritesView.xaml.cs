/*
 * Code-behind for a favourites panel that exposes Title and Icon as WPF dependency properties, so
 * the hosting XAML can set or bind them.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;


namespace ZenteRix.Plugins.SessionBrowser.Views
{
    /// <summary>
    /// Interaction logic for FavouritesView.xaml
    /// </summary>
    internal partial class FavouritesView
    {
        /// <summary>
        /// WPF bindings bypass this wrapper, so logic added here would not run for bound values.
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public FrameworkElement Icon
        {
            get => (FrameworkElement)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// Defaults to null; the registered name must stay "Title" to match the wrapper property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FavouritesView),
            new PropertyMetadata(null));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(FrameworkElement), typeof(FavouritesView),
            new PropertyMetadata(default(FrameworkElement)));

        public FavouritesView()
        {
            InitializeComponent();
        }
    }
}
