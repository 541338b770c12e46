/*
 * Stores the scatterplot's maximum number of parameters in the configuration service, under the
 * "Plugins" section and the plugin description key. The constructor registers a default of 24
 * before subscribing to the service's refreshed and saved events. Setting a value only writes it
 * and marks the service dirty. The change event is raised later, when the configuration is
 * refreshed or saved, with the value read back at that point, and then the flag is cleared.
 */
using System;

using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Properties;

namespace ZenteRix.Plugins.Scatterplot.Services
{
    internal sealed class ScatterplotConfigurationService : IScatterplotConfigurationService
    {
        /// <summary>
        /// Registered as the default value, so reads return it when no other value is stored.
        /// </summary>
        private const int DefaultMaximumNumberOfParamters = 24;
        private readonly IConfigurationService configurationService;
        private bool isDirty;

        public ScatterplotConfigurationService(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;

            this.RegisterDefaultScatterplotConfigurations();

            this.configurationService.ConfigurationRefreshed += this.OnConfigurationRefreshed;
            this.configurationService.ConfigurationSaved += this.OnConfigurationSaved;

            this.isDirty = false;
        }

        public event EventHandler<ValueChangedEventArgs<int>> MaximumNumberOfParamtersChanged;

        /// <summary>
        /// The TryGetInt32Value result is not checked, so the method returns whatever the out
        /// parameter holds after the call.
        /// </summary>
        public int GetMaximumNumberOfParamters()
        {
            this.configurationService.TryGetInt32Value("Plugins", Resources.PluginDescription,
                Resources.ConfigurationMaximumNumberOfParametersText, out int configurationValue);

            return configurationValue;
        }

        public void SetMaximumNumberOfParameters(int value)
        {
            this.configurationService.WriteValue("Plugins", Resources.PluginDescription,
                Resources.ConfigurationMaximumNumberOfParametersText, value, false);

            // No event is raised here. The change is announced on the next refresh or save of the
            // configuration.
            this.isDirty = true;
        }

        private void OnConfigurationRefreshed(object sender, EventArgs e)
        {
            // The event fires only for changes made through SetMaximumNumberOfParameters. A
            // refresh or save without such a write raises nothing.
            if (this.isDirty)
            {
                this.OnMaximumNumberOfParamtersChanged(this.GetMaximumNumberOfParamters());
                this.isDirty = false;
            }
        }

        private void OnConfigurationSaved(object sender, EventArgs e)
        {
            if (this.isDirty)
            {
                this.OnMaximumNumberOfParamtersChanged(this.GetMaximumNumberOfParamters());
                this.isDirty = false;
            }
        }

        private void OnMaximumNumberOfParamtersChanged(int value)
        {
            // Subscribers receive the value just read back from the configuration, not the one
            // originally passed to the setter.
            this.MaximumNumberOfParamtersChanged?.Invoke(this, new ValueChangedEventArgs<int>(value));
        }

        private void RegisterDefaultScatterplotConfigurations()
        {
            this.configurationService.RegisterDefaultValue("Plugins", Resources.PluginDescription,
                Resources.ConfigurationMaximumNumberOfParametersText, ScatterplotConfigurationService.DefaultMaximumNumberOfParamters, false);
        }
    }
}
