/*
 * Hosts one plugin display chosen by a string key and exposes selection, serialization and title
 * state as dependency properties. The constructor binds SerializationId, Key and IsSelected to
 * same-named properties of the DataContext. When Key gets a non-null value, LoadContent asks the
 * application's DisplayFactory for a display object and shows it as Content. Setting Title also
 * sets the control's UI Automation id.
 */
using System.Windows;
using System.Windows.Automation;
using ZenteRix.Api.Core;
using ZenteRix.Host.Interfaces.Presentation;

namespace ZenteRix.Host.Views;

/// <summary>
/// Interaction logic for DisplayContainer.xaml
/// </summary>
internal partial class DisplayContainer : IDisplayContainer
{
    public static readonly DependencyProperty SerializationIdProperty = DependencyProperty.Register("SerializationId", typeof(string), typeof(DisplayContainer), new PropertyMetadata(null));
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DisplayContainer), new PropertyMetadata(false));
    /// <summary>
    /// The change callback makes a new key load its display at once, whether the key comes from the
    /// binding or from code.
    /// </summary>
    public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key", typeof(string), typeof(DisplayContainer), new PropertyMetadata(null, HandleKeyChanged));
    public static readonly DependencyProperty ScopeIdentityProperty = DependencyProperty.Register("ScopeIdentity", typeof(IScopeIdentity), typeof(DisplayContainer));
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DisplayContainer), new PropertyMetadata(null, HandleTitleChanged));

    public DisplayContainer()
    {
        InitializeComponent();
        BindProperties();
    }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public string Key
    {
        get => (string)GetValue(KeyProperty);
        set => SetValue(KeyProperty, value);
    }

    public IScopeIdentity ScopeIdentity
    {
        get => (IScopeIdentity)GetValue(ScopeIdentityProperty);
        set => SetValue(ScopeIdentityProperty, value);
    }

    public string SerializationId
    {
        get => (string)GetValue(SerializationIdProperty);
        set => SetValue(SerializationIdProperty, value);
    }

    public string Title
    {
        get => GetValue(TitleProperty)?.ToString();
        set => SetValue(TitleProperty, value);
    }

    public void LoadContent()
    {
        // A null or empty key returns early and leaves any current Content in place.
        if (string.IsNullOrEmpty(Key))
        {
            return;
        }

        object display = ((App) System.Windows.Application.Current).DisplayFactory.CreateDisplay(Key);
        // A null from the factory also keeps the previous Content rather than clearing it.
        if (display != null)
        {
            Content = display;
        }
    }

    /// <summary>
    /// These bindings have no Source, so they resolve against whatever DataContext the container
    /// has or gets later.
    /// </summary>
    private void BindProperties()
    {
        var binding = new System.Windows.Data.Binding
        {
            Path = new PropertyPath("SerializationId"),
        };
        SetBinding(SerializationIdProperty, binding);

        var binding2 = new System.Windows.Data.Binding
        {
            Path = new PropertyPath("Key"),
        };
        SetBinding(KeyProperty, binding2);

        // Only IsSelected is two-way, so a selection change made on the control is written back to
        // the data context. SerializationId and Key keep the default one-way mode and only flow
        // from the data context.
        var binding3 = new System.Windows.Data.Binding
        {
            Path = new PropertyPath("IsSelected"),
            Mode = System.Windows.Data.BindingMode.TwoWay,
        };
        SetBinding(IsSelectedProperty, binding3);
    }

    private static void HandleKeyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var pluginDisplay = sender as IDisplayContainer;
        // A null new value (a cleared key) does not reload, so the last loaded display stays.
        if (pluginDisplay != null && args.NewValue != null)
        {
            pluginDisplay.LoadContent();
        }
    }

    private static void HandleTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var pluginDisplay = sender as DisplayContainer;
        if (pluginDisplay == null || args.NewValue == null)
        {
            return;
        }

        var title = args.NewValue.ToString();
        pluginDisplay.Title = title;
        // For example, the title "Trend" gives the automation id "Trend_DisplayContainer".
        pluginDisplay.SetValue(AutomationProperties.AutomationIdProperty, title + "_DisplayContainer");
    }
}
