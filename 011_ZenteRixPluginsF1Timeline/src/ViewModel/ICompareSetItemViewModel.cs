/*
 * View model for a compare set's mode selector: the list of selectable modes, the current mode, a
 * change event, and a second way to set the mode, named as silent.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.F1Timeline.Interfaces;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{ 
    internal interface ICompareSetItemViewModel
    {
        event EventHandler<SessionCompareMode> SessionCompareModeChanged;
        SessionCompareMode SessionCompareMode { get; set; }
        IList<SessionCompareMode> SessionCompareModes { get; }
        void SetSessionCompareModeSilently(SessionCompareMode compareMode);
    }
}
