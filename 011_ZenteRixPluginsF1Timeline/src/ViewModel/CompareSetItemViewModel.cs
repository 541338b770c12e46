/*
 * View model for one compare-set entry. It offers a list of compare modes and starts from the mode
 * the compare service reports for the given container. It raises SessionCompareModeChanged when
 * the mode changes, unless the change comes through SetSessionCompareModeSilently.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.F1Timeline.Interfaces;

namespace ZenteRix.Plugins.F1Timeline.ViewModel;

internal class CompareSetItemViewModel : ViewModelBase, ICompareSetItemViewModel
{
    #region Constructors

    public CompareSetItemViewModel(CompositeSessionContainerIdentifier identifier, ISetCompareService setCompareService)
    {
        SessionCompareModes = SessionCompareMode.ToList();
        // No handler can be attached during construction, so setting the starting mode here
        // notifies nobody.
        SessionCompareMode = setCompareService.GetCurrentCompareMode(identifier);
    }

    #endregion

    #region ICompareSetItemViewModel Implementation

    public event EventHandler<SessionCompareMode> SessionCompareModeChanged;

    public SessionCompareMode SessionCompareMode
    {
        get { return _sessionCompareMode; }
        set
        {
            // The event fires only when SetProperty reports a real change and notification has not
            // been switched off.
            if (SetProperty(ref _sessionCompareMode, value) && _notifySessionCompareModeChanged)
            {
                OnSessionCompareModeChanged();
            }
        }
    }

    public IList<SessionCompareMode> SessionCompareModes { get; }

    public void SetSessionCompareModeSilently(SessionCompareMode compareMode)
    {
        // The flag stays false for this one assignment only, so the value is stored without
        // raising SessionCompareModeChanged.
        _notifySessionCompareModeChanged = false;
        SessionCompareMode = compareMode;
        _notifySessionCompareModeChanged = true;
    }

    #endregion

    #region Protected Methods

    protected virtual void OnSessionCompareModeChanged()
    {
        SessionCompareModeChanged?.Invoke(this, SessionCompareMode);
    }
    #endregion

    #region Private Fields
    private SessionCompareMode _sessionCompareMode;
    private bool _notifySessionCompareModeChanged = true;
    #endregion
}
