/*
 * Holds what one bit shows on screen: the text and colour for its current state, plus an optional
 * tell-tale flag that marks a recent change. UpdateValues caches the on and off text and colours
 * from the model. UpdateState and UpdateConfiguration choose between them through
 * UpdateProperties, which also starts or restarts a one-shot timer that clears the flag after
 * MinOnTimeSeconds.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Navigation;
using ZenteRix.Plugins.BitDisplay.Models;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
  internal sealed class BitViewModel : DisposableWrapperViewModel<BitConfiguration>
  {
    /// <summary>
    /// An empty property name tells bindings that every property changed; both argument objects are
    /// shared across instances and reused.
    /// </summary>
    private static readonly PropertyChangedEventArgs AllPropertyChangedEventArgs = new(string.Empty);
    private static readonly PropertyChangedEventArgs ColourPropertyChangedEventArgs = new(nameof(Colour));
    private readonly Lazy<ICommand> navigateToPageCommand;
    private readonly INavigationService navigationService;
    private bool isBitRecentlyActivated = false;
    private SolidColorBrush offColour;
    private string offText;
    private SolidColorBrush onColour;
    private string onText;
    /// <summary>
    /// Set by UpdateValues: when the on and off text match, a state change only needs to announce
    /// Colour.
    /// </summary>
    private PropertyChangedEventArgs propertyNameToUpdate = AllPropertyChangedEventArgs;
    private Timer recentlyActivatedResetTimer = null;
    private bool state;

    public BitViewModel(BitConfiguration bitConfiguration, INavigationService navigationService)
      : base(bitConfiguration)
    {
      this.navigationService = navigationService;
      navigateToPageCommand = new(() => new DelegateCommand(NavigateToPage));
      // The bit starts in the off state.
      UpdateValues();
      Text = offText;
      Colour = offColour;
    }

    public SolidColorBrush Colour { get; private set; }

    public bool IsBitRecentlyActivated
    {
      get => isBitRecentlyActivated;
      set
      {
        isBitRecentlyActivated = value;
        OnPropertyChanged("IsBitRecentlyActivated");
      }
    }

    public int MinOnTimeSeconds { get; set; }

    public ICommand NavigateToPageCommand => navigateToPageCommand.Value;

    public bool ShowTellTaleBoxes { get; set; }

    public string Text { get; private set; }

    protected override void OnDisposeManagedResources()
    {
      // Release the timer
      if (recentlyActivatedResetTimer != null)
      {
        recentlyActivatedResetTimer.Close();
        recentlyActivatedResetTimer.Dispose();
      }
    }

    internal void UpdateConfiguration()
    {
      UpdateValues();
      UpdateProperties(state, AllPropertyChangedEventArgs);
    }

    internal void UpdateState(bool value)
    {
      if (state != value)
      {
        state = value;
        UpdateProperties(state, propertyNameToUpdate);
      }
    }

    private void NavigateToPage()
    {
      // Navigates to the page id stored on the model.
      navigationService.Navigate(Model.NavigationPageId);
    }

    private void RecentlyActivatedResetTimerElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
    {
      IsBitRecentlyActivated = false;
      recentlyActivatedResetTimer.Stop();
    }

    private void UpdateProperties(bool value, PropertyChangedEventArgs args)
    {
      if (value)
      {
        Text = onText;
        Colour = onColour;
      }
      else
      {
        Text = offText;
        Colour = offColour;
      };

      // Any change of state, to on or to off, flags the bit as recently changed while tell-tale
      // boxes are shown.
      if (ShowTellTaleBoxes)
      {
        // A change while already flagged restarts the running timer, so the flag stays set until
        // MinOnTimeSeconds after the latest change.
        if (IsBitRecentlyActivated && MinOnTimeSeconds > 0)
        {
          if (recentlyActivatedResetTimer != null)
          {
            recentlyActivatedResetTimer.Stop();
            recentlyActivatedResetTimer.Start();
          }
        }
        else
        {
          IsBitRecentlyActivated = true;
          if (MinOnTimeSeconds > 0)
          {
            // One-shot timer in milliseconds: MinOnTimeSeconds of 3 gives 3000. With zero, no
            // timer is made and the flag stays set. Elapsed is raised on a thread-pool thread,
            // since no SynchronizingObject is set.
            recentlyActivatedResetTimer = new()
            {
              Interval = MinOnTimeSeconds * 1000,
              AutoReset = false
            };
            recentlyActivatedResetTimer.Elapsed += RecentlyActivatedResetTimerElapsed;
            recentlyActivatedResetTimer.Start();
          }
        }
      }

      OnPropertyChanged(args);
    }

    private void UpdateValues()
    {
      // When the bit is inactive the cached values are left as they were, so they stay null if the
      // model was inactive at construction.
      if (Model.Active)
      {
        // An empty label falls back to the caption. Example: with both labels empty and caption
        // Pump, on and off text are both Pump, so a state change announces only Colour.
        onText = string.IsNullOrEmpty(Model.LabelOn) ? Model.Caption : Model.LabelOn;
        offText = string.IsNullOrEmpty(Model.LabelOff) ? Model.Caption : Model.LabelOff;
        onColour = Model.ColourOn;
        offColour = Model.ColourOff;
        propertyNameToUpdate = string.Equals(onText, offText) ? ColourPropertyChangedEventArgs : AllPropertyChangedEventArgs;
      }
    }
  }
}
