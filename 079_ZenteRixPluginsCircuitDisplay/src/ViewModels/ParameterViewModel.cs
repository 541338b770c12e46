/*
 * Wraps a parameter controller and holds a display colour and an optional plotted position for it.
 * The colour follows two sources: the session container's set colour and the composite session's
 * own colour. SetCompositeSessionController detaches from the previous pair, subscribes to the new
 * ones and copies their current colours. Because the session is applied second, its colour wins at
 * that moment, and after that whichever event arrives last sets Colour. Disposal detaches both
 * handlers so the controllers no longer reference this object through their events.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.CircuitDisplay.Models;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal sealed class ParameterViewModel : DisposableWrapperViewModel<IParameterController>
  {
    /// <summary>
    /// One cached args instance is reused for every Position change instead of allocating a new one
    /// each time.
    /// </summary>
    private static readonly PropertyChangedEventArgs PositionPropertyChangedEventArgs = new PropertyChangedEventArgs(nameof(Position));

    private Color colour;
    private ICompositeSessionContainerController compositeSessionContainerController;

    private Point? position;

    public ParameterViewModel(IParameterController parameterController, ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController) : base(parameterController)
    {
      SetCompositeSessionController(compositeSessionContainerController, compositeSessionController);
    }

    public Color Colour
    {
      get => colour;
      set => SetProperty(ref colour, value);
    }

    public ICompositeSessionController CompositeSessionController { get; private set; }

    public Point? Position
    {
      get => position;
      internal set => SetProperty(ref position, value, PositionPropertyChangedEventArgs);
    }

    protected override void OnDisposeManagedResources()
    {
      UnhookEvents();
    }

    internal void SetCompositeSessionController(ICompositeSessionContainerController container, ICompositeSessionController session)
    {
      // Detaches from the old references before they are replaced. Otherwise handlers would stay
      // attached to the previous controllers.
      UnhookEvents();

      compositeSessionContainerController = container;
      CompositeSessionController = session;

      // Either argument may be null, and a null source is simply not subscribed. If both are null,
      // Colour keeps its previous value.
      if (compositeSessionContainerController != null)
      {
        compositeSessionContainerController.SetColorChanged += HandleCompositeSessionContainerControllerSetColorChanged;
        Colour = compositeSessionContainerController.SetColor.ToMediaColor();
      }

      if (CompositeSessionController != null)
      {
        CompositeSessionController.ColorPropertyChanged += HandleCompositeSessionControllerColorPropertyChanged;
        Colour = CompositeSessionController.Color.ToMediaColor();
      }
    }

    private void HandleCompositeSessionContainerControllerSetColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
    {
      Colour = e.NewValue.ToMediaColor();
    }

    private void HandleCompositeSessionControllerColorPropertyChanged(object sender, ColorChangedEventArgs e)
    {
      Colour = e.Color.ToMediaColor();
    }

    /// <summary>
    /// Removing a handler that is not attached does nothing in .NET, so a call here followed by
    /// another at disposal leaves no handler behind.
    /// </summary>
    private void UnhookEvents()
    {
      if (CompositeSessionController != null)
      {
        CompositeSessionController.ColorPropertyChanged -= HandleCompositeSessionControllerColorPropertyChanged;
      }

      if (compositeSessionContainerController != null)
      {
        compositeSessionContainerController.SetColorChanged -= HandleCompositeSessionContainerControllerSetColorChanged;
      }
    }
  }
}
