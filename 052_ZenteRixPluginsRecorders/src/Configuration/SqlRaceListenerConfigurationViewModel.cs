/*
 * Keeps the SQL Race server listener address and port, reading both from the configuration service
 * on load and writing each back as soon as it is set. Setting either value reruns a shape check on
 * the address. The check's result goes out only through IsValidChanged. ValidateProperties lets a
 * caller repeat the check, for instance after subscribing to that event.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Recorders.Interfaces;
using ZenteRix.Plugins.Recorders.Properties;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    internal sealed class SqlRaceListenerConfigurationViewModel : ConfigurationViewModelBase, ISqlRaceListenerConfigurationViewModel
    {
        #region Constructors

        public SqlRaceListenerConfigurationViewModel(IConfigurationService configurationService) : base(configurationService)
        {
            Initialise();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after every address check with its result, even when the result matches the
        /// previous check.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<bool>> IsValidChanged;

        #endregion

        #region Properties

        private string serverListenerIpAddress;
        public string ServerListenerIpAddress
        {
            get
            {
                return serverListenerIpAddress;
            }
            set
            {
                // The value is stored and written to configuration before the check runs, so an
                // address that fails the check is still persisted.
                serverListenerIpAddress = value;
                ConfigurationService.WriteValue(ZenteRix.Api.Properties.Resources.RecordersConfigurationCategory,
                        ZenteRix.Api.Properties.Resources.RecordersConfigurationSubCategorySQLRace,
                        Resources.RecordersConfigurationServerListenerIP, value);
                IsIpAddressValid();
                NotifyPropertyChanged(nameof(ServerListenerIpAddress));
            }
        }

        private int serverListenerPort;
        public int ServerListenerPort
        {
            get
            {
                return serverListenerPort;
            }
            set
            {
                serverListenerPort = value;
                ConfigurationService.WriteValue(ZenteRix.Api.Properties.Resources.RecordersConfigurationCategory,
                        ZenteRix.Api.Properties.Resources.RecordersConfigurationSubCategorySQLRace,
                        Resources.RecordersConfigurationServerListenerPort, value);
                // Any port value, including zero or negative, is accepted; only the
                // address is ever checked.
                IsIpAddressValid();
                NotifyPropertyChanged(nameof(ServerListenerPort));
            }
        }

        #endregion

        #region Methods

        public void ValidateProperties()
        {
            IsIpAddressValid();
        }

        protected override void LoadConfiguration()
        {
            var ipAddress = string.Empty;
            // The boolean result of the read is not used; whatever ends up in ipAddress goes
            // through the setter, which writes it back and runs the check.
            ConfigurationService.TryGetStringValue(ZenteRix.Api.Properties.Resources.RecordersConfigurationCategory,
                    ZenteRix.Api.Properties.Resources.RecordersConfigurationSubCategorySQLRace,
                    Resources.RecordersConfigurationServerListenerIP, out ipAddress);

            ServerListenerIpAddress = ipAddress;

            var port = 0;
            // Assigning through the setter writes the port back and reruns the address check, so
            // one load runs the check twice.
            ConfigurationService.TryGetInt32Value(ZenteRix.Api.Properties.Resources.RecordersConfigurationCategory,
                    ZenteRix.Api.Properties.Resources.RecordersConfigurationSubCategorySQLRace,
                    Resources.RecordersConfigurationServerListenerPort, out port);

            ServerListenerPort = port;
        }

        private void IsIpAddressValid()
        {
            if (string.IsNullOrEmpty(serverListenerIpAddress))
            {
                RaiseEvent(false);
                return;
            }

            string[] quads = serverListenerIpAddress.Split('.');
            if (quads.Length < 4 || quads[3].Length == 0)
            {
                RaiseEvent(false);
                return;
            }

            RaiseEvent(true);
        }

        private void RaiseEvent(bool flag)
        {
            // With no subscribers the null-conditional call does nothing and the result is
            // dropped.
            IsValidChanged?.Invoke(this, new ValueChangedEventArgs<bool>(flag));
        }

        #endregion

    }
}
