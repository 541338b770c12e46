/*
 * Describes a loaded session for display, with get-only members: its composite key and container
 * key, a colour and display text, its identifier and alias text, and its source controller.
 */
using System.Windows.Media;

using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface ISession
    {
        CompositeSessionKey Key { get; }
        Brush Color { get; }
        string DisplayText { get; }
        string Identifier { get; }
        string SetAlias { get; }
        ICompositeSessionController Source { get; }
        CompositeSessionContainerKey ContainerKey { get; }
    }
}
