/*
 * Resets and reconfigures the local database's distribution endpoint through a chain of handshake
 * notifications. After the user confirms, the reset takes the routes in
 * dataDistributionInformation one at a time and disconnects each one's local endpoint. Every
 * successful disconnection starts the next route. When no routes remain, it drops the server
 * endpoint instead. A successful drop leads to ConfigureDatabaseEndpoint, which sets the endpoint
 * up again on the connection's Service Broker port. The Routes list works as a queue shared by the
 * reset handler and the disconnect handler, so the steps always run in the order disconnect, drop,
 * configure.
 */
using System;
using System.Windows.Forms;
using PRIDETIX.SqlRaceDistribution.Messaging;
using PRIDETIX.SqlRaceDistribution.Messaging.Handshake;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// This class handles the data distribution handshake and related logic 
    /// </summary>
    class HandshakeManager
    {
        /// <summary>
        /// Its Routes list loses one entry from the front for each disconnection started, so a
        /// finished reset leaves it empty.
        /// </summary>
        private DataDistributionInformation dataDistributionInformation;
        private DataDistributionManager distributionManager;
        private DatabaseConnection databaseConnection;
        /// <summary>
        /// Only ConfigureDatabaseEndpoint checks this flag; disconnects and the endpoint drop run
        /// whether it is set or not.
        /// </summary>
        private Boolean enableDataDistribution;

        /// <summary>
        /// Constructor
        /// </summary>
        public HandshakeManager(bool enableDataDistribution, DatabaseConnection databaseConnection, DataDistributionInformation dataDistributionInformation)
        {
            this.dataDistributionInformation = dataDistributionInformation;
            this.enableDataDistribution = enableDataDistribution;
            this.databaseConnection = databaseConnection;
            // The manager is used only to receive DistributionInformationUpdate notifications.
            distributionManager = new DataDistributionManager();
            distributionManager.DistributionInformationUpdate += new EventHandler<DataDistributionInformationEventArgs>(SqlRaceConnection_DistributionInformationUpdate);

        }

        #region button event handlers

        private void ButtonRefreshDistribution_Click(object sender, EventArgs e)           
        {
        }

        private void ButtonResetEndpoint_Click (object sender, EventArgs e)
        {
            var result = MessageBox.Show("Resetting the Database endpoint may break bindings to all other databases.\n" +
                "Do you wish to continue",
                "Data Distribution",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            // Any answer other than Yes leaves everything unchanged.
            if (result == DialogResult.Yes)
            {
                try
                {
                    if (dataDistributionInformation.Routes.Count > 0)
                    {
                        // The route is split on spaces, and the endpoint is its first token minus
                        // the first 14 characters; a 20-character token gives its last 6. The
                        // route is removed before Substring runs, so a token shorter than 14
                        // characters throws after the route is already gone, and the catch below
                        // reports it.
                        var route = dataDistributionInformation.Routes[0].Split(' ');
                        dataDistributionInformation.Routes.RemoveAt(0);
                        var localEndpoint = route[0].Substring(14);

                        var handshakeObject = new HandshakeDisconnect(databaseConnection.GetConnectionString(true));

                        // With this handler attached, each successful disconnection starts the
                        // next route, so only one disconnection is in progress at a time.
                        handshakeObject.NotificationEvent += HandleLocalDisconnectEvent;
                        handshakeObject.DisconnectFromServer(localEndpoint);
                    }
                    else
                    {
                        // With no routes, the drop starts at once, and its success notification
                        // reaches HandleLocalConfigurationEvent, which reconfigures.
                        var handshake = new HandshakeDisconnect(databaseConnection.GetConnectionString(true));
                        handshake.NotificationEvent += HandleLocalConfigurationEvent;
                        handshake.DropServerEndpoint();
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format("Error configuring Distribution Endpoint. {0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Event handler for the call to the local distribution engine to configure the end point 
        /// </summary>
        private void HandleLocalConfigurationEvent(object sender, HandshakeEventArgs e)
        {
            // These are exact, case-sensitive string matches against the notification text.
            if ((e.Message == "Successfully configured!") ||
                (e.Message.EndsWith("'ServiceBrokerEndPoint' already exists."))) // it is possible to get this message without the drop failing. 
            {
                ButtonRefreshDistribution_Click(sender, e);
            }
            else if (e.Message == "Drop server endpoint completed successfully")
            {
                // A successful drop is the point where the reset turns into reconfiguration.
                ConfigureDatabaseEndpoint(databaseConnection);
            }
            else if (e.Message.StartsWith("Removing server endpoint") ||
                e.Message.StartsWith("Cannot drop master key "))
            {
                // These are normal messages - ignore them
            }
            else
            {
                // anything else is not normal for this stage of the configuration process 
                MessageBox.Show(string.Format("Error configuring Distribution Endpoint. {0}", e.Message), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // After reporting an unexpected message, it still runs the refresh handler, as the
                // success branch does.
                ButtonRefreshDistribution_Click(sender, e);  
            }
        }


        private void HandleLocalDisconnectEvent(object sender, HandshakeEventArgs e)
        {
            // Null or empty messages, and any text other than the exact success message, are
            // ignored. In that case no further step starts and the remaining routes stay in the
            // list.
            if (!String.IsNullOrEmpty(e.Message))
            {
                if (e.Message == "Disconnection completed successfully.")
                {
                    try
                    {
                        if (dataDistributionInformation.Routes.Count > 0)
                        {
                            var route = dataDistributionInformation.Routes[0].Split(' ');
                            dataDistributionInformation.Routes.RemoveAt(0);
                            var localEndpoint = route[0].Substring(14);

                            var handshakeObject = new HandshakeDisconnect(databaseConnection.GetConnectionString(true));

                            handshakeObject.NotificationEvent += HandleLocalDisconnectEvent;
                            handshakeObject.DisconnectFromServer(localEndpoint);
                        }
                        else
                        {
                            var handshake = new HandshakeDisconnect(databaseConnection.GetConnectionString(true));
                            handshake.NotificationEvent += HandleLocalConfigurationEvent;
                            handshake.DropServerEndpoint();
                        }

                    }
                    catch (Exception)
                    {
                        // This reports the notification text, not the exception's message.
                        MessageBox.Show(string.Format("Error Resetting Distribution Endpoint. {0}", e.Message), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// A utility function that calls the local distribution manager and configures it as required. 
        /// The endpoint is only configured when data distribution is enabled and the connection
        /// refers to the local machine.
        /// </summary>
        private void ConfigureDatabaseEndpoint(DatabaseConnection sqlRaceConnection)
        {
            if (this.enableDataDistribution)
            {
                // Configuration happens only when the connection string contains the machine name
                // as a case-sensitive substring, so a connection that names the server another way
                // is skipped silently.
                if (sqlRaceConnection.GetConnectionString(true).Contains(Environment.MachineName))
                {
                    try
                    {
                        string dataDistributionPort = sqlRaceConnection.ServiceBrokerPort;

                        var handshakeObject = new HandshakeConfigure(sqlRaceConnection.GetConnectionString(true));
                        handshakeObject.NotificationEvent += HandleLocalConfigurationEvent;
                        // Convert.ToInt32 throws on non-numeric or out-of-range port text, and the
                        // catch reports it; a null port string becomes 0.
                        handshakeObject.ConfigureServerEndpoint(Convert.ToInt32(dataDistributionPort));

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("Error configuring Distribution Endpoint. {0}", ex.Message), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
        #endregion

        #region Handlers called by the distributionManager object
        /// <summary>
        /// The constructor subscribes this handler to the distribution manager's update event.
        /// </summary>
        void SqlRaceConnection_DistributionInformationUpdate(object sender, DataDistributionInformationEventArgs e)
        {
        }
        #endregion

        #region Event handlers
        private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region menu events

        private void MenuItemBind_Click(object sender, EventArgs e)
        {
        }

        private void MenuItemSetLocal_Click(object sender, EventArgs e)
        {
        }
        #endregion

    }
}
