/*
 * Adapts a composite session controller to ISession. It reads key, identifier, alias and colour
 * through Source on each access rather than copying them, and it keeps the container key passed
 * in.
 */
using System.Diagnostics.Contracts;
using System.Windows.Media;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.ExportData.Interfaces;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ExportData.Model
{
    internal class Session : ISession
    {
        public Session(ICompositeSessionController session, CompositeSessionContainerKey containerKey)
        {
            Source = session;
            ContainerKey = containerKey;
        }

        public CompositeSessionKey Key => Source.Key;

        public System.Windows.Media.Brush Color => Source.Color.ToSolidColorBrush();

        /// <summary>
        /// DisplayText and Identifier always return the same string.
        /// </summary>
        public string DisplayText => Identifier;

        public string Identifier => Source.Identifier;

        public string SetAlias => Source.SetAlias;

        public ICompositeSessionController Source { get; internal set; }
        public CompositeSessionContainerKey ContainerKey { get; internal set; }
    }
}
