/*
 * Splits the parameter set controllers of one cached provider into three bindable views: the first
 * eight as MD5Parameters, the ninth as PageParameters and the rest as Parameters. SetParameters
 * moves the event subscriptions to the provider cached for a scope, and Dispose removes them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterBrowser;

namespace ZenteRix.Plugins.PCUDash.ViewModels
{
  internal sealed class PcuDashSelectedParameterPresenterViewModel : DisposableBindableBase, ISelectedParameterPresenterViewModel
  {
    private const int NumberOfMD5Parameters = 8;
    /// <summary>
    /// Nine is the count Parameters skips, the eight MD5 entries plus the page entry at index 8.
    /// With 12 controllers, the views get indices 0–7, 8 and 9–11, while with 5 controllers the
    /// last two views are empty.
    /// </summary>
    private const int IndexOfPageParameter = NumberOfMD5Parameters + 1;

    private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;

    private readonly IDispatcherSchedulerProvider schedulerProvider;

    private IParameterSetProvider currentParameterSetProvider;

    private IEnumerable<IParameterSetController> parameters = Enumerable.Empty<IParameterSetController>();
    public PcuDashSelectedParameterPresenterViewModel(IParameterSetProviderCacheService parameterSetProviderCacheService, IDispatcherSchedulerProvider schedulerProvider)
    {
      this.parameterSetProviderCacheService = parameterSetProviderCacheService;
      this.schedulerProvider = schedulerProvider;
    }

    public IEnumerable<IParameterSetController> MD5Parameters => parameters.Take(NumberOfMD5Parameters);

    public IEnumerable<IParameterSetController> PageParameters => parameters.Skip(NumberOfMD5Parameters).Take(1);

    public IEnumerable<IParameterSetController> Parameters
    {
      get => parameters.Skip(IndexOfPageParameter);
      set
      {
        // The setter takes the full list, including the MD5 and page entries, and stores null as
        // an empty sequence.
        var parameterSetControllers = value ?? Enumerable.Empty<IParameterSetController>();
        if (SetProperty(ref parameters, parameterSetControllers))
        {
          OnPropertyChanged(nameof(MD5Parameters));
          OnPropertyChanged(nameof(PageParameters));
        }
      }
    }

    public void SetParameters(IScopeIdentity scopeIdentity)
    {
      // Detaching first stops the old provider's events from reaching this instance. If the cache
      // has no provider, the field stays null and the shown parameters are left unchanged.
      UnsubscribeFromEvents();

      currentParameterSetProvider = parameterSetProviderCacheService.GetCachedParameterSetProvider(scopeIdentity);
      if (currentParameterSetProvider != null)
      {
        SubscribeToEvents();

        RefreshParameters();
      }
    }

    protected override void OnDisposeManagedResources()
    {
      UnsubscribeFromEvents();
    }

    private void HandleParameterSetProviderDisposed(object sender, System.EventArgs e)
    {
      ((INotifyOfDisposal)sender).Disposed -= HandleParameterSetProviderDisposed;

      Parameters = Enumerable.Empty<IParameterSetController>();

      currentParameterSetProvider = null;
    }

    private void HandleParameterSetProviderUpdated(object sender, System.EventArgs e)
    {
      // The refresh is marshalled onto the dispatcher scheduler so the list and its notifications
      // change there.
      Scheduler.Schedule(schedulerProvider.Dispatcher, RefreshParameters);
    }

    private void RefreshParameters()
    {
      // A scheduled refresh can run after disposal has cleared the field.
      if (currentParameterSetProvider == null)
      {
        return;
      }

      Parameters = currentParameterSetProvider.ParameterSetControllers ?? new List<IParameterSetController>();

      // The notifications are raised explicitly because the setter stays silent when the provider
      // returns the same list instance.
      OnPropertyChanged(nameof(Parameters));
      OnPropertyChanged(nameof(MD5Parameters));
      OnPropertyChanged(nameof(PageParameters));
    }

    private void SubscribeToEvents()
    {
      // The provider must implement INotifyOfDisposal, or the cast on the next line throws.
      currentParameterSetProvider.Updated += HandleParameterSetProviderUpdated;
      ((INotifyOfDisposal)currentParameterSetProvider).Disposed += HandleParameterSetProviderDisposed;
    }

    private void UnsubscribeFromEvents()
    {
      if (currentParameterSetProvider != null)
      {
        currentParameterSetProvider.Updated -= HandleParameterSetProviderUpdated;
        ((INotifyOfDisposal)currentParameterSetProvider).Disposed -= HandleParameterSetProviderDisposed;
      }
    }
  }
}
