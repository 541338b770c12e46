/*
 * View for a docked tool window, with bindable ScopeIdentity and Title properties. Both properties
 * feed the window's UI Automation id. Setting ScopeIdentity sets the id to the identity string,
 * but the Loaded handler then overwrites it with one built from the title, so the title-based id
 * is the one in place after loading.
 */
using System.Windows;
using System.Windows.Automation;
using ZenteRix.Api.Core;
using ZenteRix.Host.Interfaces.Docking;

namespace ZenteRix.Host.Views
{
    /// <summary>
    /// Interaction logic for ToolWindowView.xaml
    /// </summary>
    internal partial class ToolWindowView : IToolWindowView
    {
        public static readonly DependencyProperty ScopeIdentityProperty =
            DependencyProperty.Register(nameof(ScopeIdentity), typeof(IScopeIdentity), typeof(ToolWindowView));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(ToolWindowView), new PropertyMetadata(null));

        public ToolWindowView()
        {
            InitializeComponent();
            Loaded += HandleLoaded;
        }

        public IScopeIdentity ScopeIdentity
        {
            get => (IScopeIdentity)GetValue(ScopeIdentityProperty);
            set
            {
                SetValue(ScopeIdentityProperty, value);
                // value.Identity is read without a null check, so setting null throws. WPF
                // bindings call SetValue directly and skip this setter, so only assignments made
                // in code update the automation id here.
                SetValue(AutomationProperties.AutomationIdProperty, value.Identity);
            }
        }

        public string Title
        {
            // Returns null when no title has been set.
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        private void HandleLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // For example, Title "Charts" gives "Charts_ToolWindow". A null Title concatenates as
            // empty, giving "_ToolWindow".
            SetValue(AutomationProperties.AutomationIdProperty, Title + "_ToolWindow");
        }
    }
}
