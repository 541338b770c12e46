/*
 * Contract for a view model of a single session in the hierarchy, backed by an ISessionController.
 * It has the same read-side members as ICompositeSessionViewModel, such as key, summary, times,
 * lap count and version. Here, though, Identifier is settable and VersionString is read-only.
 */
using System;
using System.ComponentModel;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface ISessionViewModel : IHierarchicalItem, IDisposable
    {
        event PropertyChangedEventHandler PropertyChanged;

        object this[string propertyName] { get; }

        long? EndTime { get; }

        string Identifier { get; set; }

        string IdentifierHint { get; }

        bool IsAssociate { get; set; }

        bool IsLoading { get; set; }

        bool IsPrimary { get; }

        bool IsRemoving { get; set; }

        int? LapCount { get; }

        ISessionController SessionController { get; }

        SessionKey SessionKey { get; }

        ISessionSummary SessionSummary { get; }

        long? StartTime { get; }

        DateTime? TimeOfRecording { get; }

        string VersionString { get; }
    }
}
