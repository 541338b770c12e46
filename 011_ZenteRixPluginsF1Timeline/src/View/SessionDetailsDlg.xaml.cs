/*
 * Dialog window that passes the defaults text, property names and selection limit to its
 * sessionDetailsCntrl child, and reads the chosen session details back from it; it holds no state
 * of its own.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace ZenteRix.Plugins.F1Timeline.View;

[ExcludeFromCodeCoverage]
internal partial class SessionDetailsDlg : Window
{
    public SessionDetailsDlg()
    {
        InitializeComponent();
    }

    public void SetSessionsDetailsDefaults(
        string sessionsDetailsDefaults, List<string> sessionsPropertyNames, int maxSelectedProperties)
    {
        sessionDetailsCntrl.SetSessionsDetailsDefaults(sessionsDetailsDefaults, sessionsPropertyNames, maxSelectedProperties);
    }

    public List<string> GetSessionDetails()
    {
        return sessionDetailsCntrl.GetSessionDetails();
    }
}
