using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="IServiceConnectionController"/> over the settings: each data service connection is an instance of the
    /// SessionBrowser/ServiceConnections/ServiceConnection setting, named by the connection's identifier (a Guid), with
    /// its name, address and web-socket address. The connections are read again when the settings are saved or read
    /// again; each one added, removed or changed since the last read is announced.
    /// </summary>
    public sealed class ServiceConnectionController : IServiceConnectionController
    {
        private const string Category = "SessionBrowser";
        private const string SubCategory = "ServiceConnections";
        private const string MultiInstanceName = "ServiceConnection";
        private const string NameKey = "Name";
        private const string UriKey = "Uri";
        private const string WebSocketUriKey = "WebSocketUri";

        private readonly IConfigurationService configurationService;
        private readonly object sync = new object();
        private List<ServiceDataSource> connections = new List<ServiceDataSource>();
        private bool initialised;

        public ServiceConnectionController(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        public event EventHandler<Guid> ConnectionAdded;

        public event EventHandler<Guid> ConnectionRemoved;

        public event EventHandler<Guid> ConnectionModified;

        public IReadOnlyCollection<IServiceDataSource> ServiceConnections
        {
            get
            {
                lock (sync)
                {
                    return connections.ToList();
                }
            }
        }

        /// <summary>
        /// Reads the connections and follows the settings from then on.
        /// </summary>
        public void Initialise()
        {
            lock (sync)
            {
                if (!initialised)
                {
                    initialised = true;
                    configurationService.ConfigurationSaved += HandleConfigurationChanged;
                    configurationService.ConfigurationRefreshed += HandleConfigurationChanged;
                }
            }

            Refresh();
        }

        /// <summary>
        /// Written to the settings and saved; the connections are then read again (and the change announced).
        /// </summary>
        public void SaveConnection(Guid identifier, string name, Uri uri, Uri webSocketUri)
        {
            var instanceName = identifier.ToString();
            configurationService.WriteInstanceValue(Category, SubCategory, MultiInstanceName, instanceName, NameKey, name ?? string.Empty);
            configurationService.WriteInstanceValue(Category, SubCategory, MultiInstanceName, instanceName, UriKey, uri.ToString());
            configurationService.WriteInstanceValue(Category, SubCategory, MultiInstanceName, instanceName, WebSocketUriKey, webSocketUri?.ToString() ?? string.Empty);
            configurationService.SaveChanges();
            Refresh();
        }

        public void RemoveConnection(Guid identifier)
        {
            configurationService.RemoveInstance(Category, SubCategory, MultiInstanceName, identifier.ToString());
            configurationService.SaveChanges();
            Refresh();
        }

        private void HandleConfigurationChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// A connection read as before (same identifier, name and addresses) is kept as it is, with its state.
        /// </summary>
        private void Refresh()
        {
            var read = Read();
            List<Guid> added, removed, modified;
            lock (sync)
            {
                var previous = connections.ToDictionary(c => c.InstanceIdentifier);
                added = read.Where(c => !previous.ContainsKey(c.InstanceIdentifier)).Select(c => c.InstanceIdentifier).ToList();
                removed = previous.Keys.Where(id => read.All(c => c.InstanceIdentifier != id)).ToList();
                modified = new List<Guid>();
                for (var i = 0; i < read.Count; i++)
                {
                    if (previous.TryGetValue(read[i].InstanceIdentifier, out var old))
                    {
                        if (IsSame(old, read[i]))
                        {
                            read[i] = old;
                        }
                        else
                        {
                            modified.Add(old.InstanceIdentifier);
                        }
                    }
                }

                connections = read;
            }

            removed.ForEach(id => ConnectionRemoved?.Invoke(this, id));
            added.ForEach(id => ConnectionAdded?.Invoke(this, id));
            modified.ForEach(id => ConnectionModified?.Invoke(this, id));
        }

        /// <summary>
        /// Instances that are not named by a Guid or hold no absolute address are passed over.
        /// </summary>
        private List<ServiceDataSource> Read()
        {
            var read = new List<ServiceDataSource>();
            if (!configurationService.TryGetMultiInstanceSettings(Category, SubCategory, MultiInstanceName, out var instanceNames))
            {
                return read;
            }

            foreach (var instanceName in instanceNames)
            {
                if (Guid.TryParse(instanceName, out var identifier)
                    && configurationService.TryGetInstanceSettings(Category, SubCategory, MultiInstanceName, instanceName, out var settings)
                    && settings.TryGetValue(UriKey, out var uriText)
                    && Uri.TryCreate(uriText, UriKind.Absolute, out var uri))
                {
                    settings.TryGetValue(NameKey, out var name);
                    settings.TryGetValue(WebSocketUriKey, out var webSocketUriText);
                    Uri.TryCreate(webSocketUriText, UriKind.Absolute, out var webSocketUri);
                    read.Add(new ServiceDataSource(identifier, name, new ServiceConnection(new ServiceConnectionConfig(uri, webSocketUri))));
                }
            }

            return read;
        }

        private static bool IsSame(IServiceDataSource a, IServiceDataSource b)
        {
            return a.FriendlyName == b.FriendlyName && a.Connection.Config.Uri == b.Connection.Config.Uri
                && a.Connection.Config.WebSocketUri == b.Connection.Config.WebSocketUri;
        }
    }
}
