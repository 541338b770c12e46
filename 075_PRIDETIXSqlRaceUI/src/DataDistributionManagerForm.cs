/*
 * Runs a modal dialog that sets up distribution between a local and a remote SQL Race database
 * through the Handshake classes and DistributionController. On load it configures the local
 * service broker endpoint, and the reply to that sets whether Bind, Unbind and Test are enabled.
 * Bind and Unbind each run in two stages: the local side is done first, and that side's success
 * reply starts the same work in the reverse direction. Replies reach the form through
 * ActionInvoke, and UpdateInformationText shows and logs them. Stage outcomes set the stored
 * result, and OK saves the binding in the manager, raises UpdateSQLRaceConnections and closes with
 * that result.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRaceDistribution.Messaging;
using PRIDETIX.SqlRaceDistribution.Messaging.Base;
using PRIDETIX.SqlRaceDistribution.Messaging.Enumerators;
using PRIDETIX.SqlRaceDistribution.Messaging.Handshake;
using PRIDETIX.SqlRaceDistribution.Messaging.Workflow;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// This class is a modal dialog to show the processing occuring on the distributor.
    /// </summary>
    internal class DataDistributionManagerForm : Form
    {
        // Field declarations
        private DataDistributionManager                  dataDistributionManager;                   // Handle to the parent class
        /// <summary>
        /// Set true when the local endpoint reply reports success or an endpoint that already
        /// exists, and again after a local disconnect completes; UpdateConfigurationNotifications
        /// copies it into the Enabled state of Bind, Unbind and Test.
        /// </summary>
        private bool                                     localEndpointConfigured;
        /// <summary>
        /// True only while Load resets its controls, so that LocalComboBox_SelectedIndexChanged
        /// does not start a second endpoint configuration.
        /// </summary>
        private bool                                     initialisingSelections;
        /// <summary>
        /// Test success is judged by counting TerminatedStatus replies: the first one sets this
        /// flag, and the second sets remoteTestReplyReceived.
        /// </summary>
        private bool                                     localTestReplyReceived;
        private bool                                     remoteTestReplyReceived;
        /// <summary>
        /// Both controllers are allocated on the first Test and kept afterwards, so their events
        /// are subscribed only once however often Test is pressed.
        /// </summary>
        private DistributionController                   remoteController;
        private DistributionController                   localController;

        /// <summary>
        /// Returned as DialogResult by OK. It stays None until a bind or test succeeds (OK) or an
        /// action throws (Cancel), and any later outcome overwrites it.
        /// </summary>
        private DialogResult                             result;

        private Button                                   buttonOk;
        private Label                                    label1;
        private Label                                    label2;
        private CheckBox                                 checkBoxLoging;
        private DataGridView                             dataGridProgressLog;
        private Button                                   buttonBind;
        private Button                                   buttonUnbind;
        private Button                                   buttonExport;
        private GroupBox                                 groupBoxServers;
        private TextBox                                  textBoxInformation;
        private Button                                   buttonTest;
        private Button                                   buttonClearLog;
        private TextBox                                  textBoxLocal;
        private TextBox                                  textBoxRemote;

        /// <summary>
        /// Rows behind the progress grid. A plain List raises no change notifications, so every
        /// change is followed by ResetBindings on progressGridSource.
        /// </summary>
        private readonly List<EventData>                 progressLogData = new List<EventData>();
        private readonly BindingSource                   progressGridSource = new BindingSource();

        private IContainer                               components = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DataDistributionManagerForm(DataDistributionManager dataDistributionManager,
                                           DatabaseConnection local,
                                           DatabaseConnection remote)
        {
            InitializeComponent();

            // Setup the grid control
            this.progressGridSource.DataSource = progressLogData;
            // The grid binds through the BindingSource rather than to the list directly, so
            // ResetBindings and Position can refresh the grid and move its current row.
            this.dataGridProgressLog.DataSource = progressGridSource;

            this.dataDistributionManager = dataDistributionManager;

            // The connections are kept in the Tags, and every handler casts them back from there;
            // a null connection makes the Identifier read below throw.
            this.textBoxLocal.Tag = local;
            this.textBoxRemote.Tag = remote;

            this.textBoxLocal.Text = ((DatabaseConnection)this.textBoxLocal.Tag).Identifier;
            this.textBoxRemote.Text = ((DatabaseConnection)this.textBoxRemote.Tag).Identifier;

            // None means nothing has succeeded or failed yet, and OK passes that value through
            // unchanged.
            this.result = DialogResult.None;
        }

        /// <summary>
        /// This event occurs once a successful binding change has occurred.
        /// </summary>
        internal event EventHandler<ConnectionEventArgs> UpdateSQLRaceConnections;

        #region Windows Form Designer generated code
        /// <summary>
        /// Only the designer container is disposed here; the base Form disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Verbose starts checked here, before its CheckedChanged handler is attached, so no resize
        /// happens now. Load then unchecks it, which fires the handler and shrinks the form by 170.
        /// Bind, Unbind and Test start disabled until the local endpoint reply arrives.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOk = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.checkBoxLoging = new CheckBox();
            this.dataGridProgressLog = new DataGridView();
            this.buttonBind = new Button();
            this.buttonUnbind = new Button();
            this.buttonExport = new Button();
            this.groupBoxServers = new GroupBox();
            this.textBoxRemote = new TextBox();
            this.textBoxLocal = new TextBox();
            this.textBoxInformation = new TextBox();
            this.buttonTest = new Button();
            this.buttonClearLog = new Button();
            ((ISupportInitialize)(this.dataGridProgressLog)).BeginInit();
            this.groupBoxServers.SuspendLayout();
            this.SuspendLayout();
            //
            // buttonOk
            //
            this.buttonOk.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.buttonOk.Location = new Point(581, 334);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 11;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new EventHandler(this.ButtonOK_Click);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 55);
            this.label1.Name = "label1";
            this.label1.Size = new Size(47, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Remote:";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new Point(6, 22);
            this.label2.Name = "label2";
            this.label2.Size = new Size(36, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Local:";
            //
            // checkBoxLoging
            //
            this.checkBoxLoging.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.checkBoxLoging.AutoSize = true;
            this.checkBoxLoging.Checked = true;
            this.checkBoxLoging.CheckState = CheckState.Checked;
            this.checkBoxLoging.Location = new Point(591, 133);
            this.checkBoxLoging.Name = "checkBoxLoging";
            this.checkBoxLoging.Size = new Size(65, 17);
            this.checkBoxLoging.TabIndex = 5;
            this.checkBoxLoging.Text = "&Verbose";
            this.checkBoxLoging.UseVisualStyleBackColor = true;
            this.checkBoxLoging.CheckedChanged += new EventHandler(this.CheckBoxLoging_CheckedChanged);
            //
            // dataGridProgressLog
            //
            this.dataGridProgressLog.AllowUserToAddRows = false;
            this.dataGridProgressLog.AllowUserToDeleteRows = false;
            this.dataGridProgressLog.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridProgressLog.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridProgressLog.Location = new Point(12, 156);
            this.dataGridProgressLog.Name = "dataGridProgressLog";
            this.dataGridProgressLog.ReadOnly = true;
            this.dataGridProgressLog.RowHeadersVisible = false;
            this.dataGridProgressLog.ShowEditingIcon = false;
            this.dataGridProgressLog.Size = new Size(644, 170);
            this.dataGridProgressLog.TabIndex = 6;
            this.dataGridProgressLog.Visible = false;
            //
            // buttonBind
            //
            this.buttonBind.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.buttonBind.Enabled = false;
            this.buttonBind.Location = new Point(581, 29);
            this.buttonBind.Name = "buttonBind";
            this.buttonBind.Size = new Size(75, 23);
            this.buttonBind.TabIndex = 1;
            this.buttonBind.Text = "&Bind";
            this.buttonBind.UseVisualStyleBackColor = true;
            this.buttonBind.Click += new EventHandler(this.ButtonBind_Click);
            //
            // buttonUnbind
            //
            this.buttonUnbind.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.buttonUnbind.Enabled = false;
            this.buttonUnbind.Location = new Point(581, 62);
            this.buttonUnbind.Name = "buttonUnbind";
            this.buttonUnbind.Size = new Size(75, 23);
            this.buttonUnbind.TabIndex = 2;
            this.buttonUnbind.Text = "&Unbind";
            this.buttonUnbind.UseVisualStyleBackColor = true;
            this.buttonUnbind.Click += new EventHandler(this.ButtonUnbind_Click);
            //
            // buttonExport
            //
            this.buttonExport.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.buttonExport.Location = new Point(12, 334);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new Size(75, 23);
            this.buttonExport.TabIndex = 7;
            this.buttonExport.Text = "&Export";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Visible = false;
            this.buttonExport.Click += new EventHandler(this.ButtonExport_Click);
            //
            // groupBoxServers
            //
            this.groupBoxServers.Controls.Add(this.textBoxRemote);
            this.groupBoxServers.Controls.Add(this.textBoxLocal);
            this.groupBoxServers.Controls.Add(this.label2);
            this.groupBoxServers.Controls.Add(this.label1);
            this.groupBoxServers.Location = new Point(12, 12);
            this.groupBoxServers.Name = "groupBoxServers";
            this.groupBoxServers.Size = new Size(558, 88);
            this.groupBoxServers.TabIndex = 0;
            this.groupBoxServers.TabStop = false;
            this.groupBoxServers.Text = "Database Servers";
            //
            // textBoxRemote
            //
            this.textBoxRemote.Location = new Point(73, 52);
            this.textBoxRemote.Name = "textBoxRemote";
            this.textBoxRemote.ReadOnly = true;
            this.textBoxRemote.Size = new Size(479, 20);
            this.textBoxRemote.TabIndex = 4;
            this.textBoxRemote.TabStop = false;
            //
            // textBoxLocal
            //
            this.textBoxLocal.Location = new Point(73, 19);
            this.textBoxLocal.Name = "textBoxLocal";
            this.textBoxLocal.ReadOnly = true;
            this.textBoxLocal.Size = new Size(479, 20);
            this.textBoxLocal.TabIndex = 1;
            this.textBoxLocal.TabStop = false;
            //
            // textBoxInformation
            //
            this.textBoxInformation.BorderStyle = BorderStyle.None;
            this.textBoxInformation.Location = new Point(12, 109);
            this.textBoxInformation.Multiline = true;
            this.textBoxInformation.Name = "textBoxInformation";
            this.textBoxInformation.ReadOnly = true;
            this.textBoxInformation.Size = new Size(558, 30);
            this.textBoxInformation.TabIndex = 4;
            this.textBoxInformation.TabStop = false;
            //
            // buttonTest
            //
            this.buttonTest.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            this.buttonTest.Enabled = false;
            this.buttonTest.Location = new Point(581, 96);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new Size(75, 23);
            this.buttonTest.TabIndex = 3;
            this.buttonTest.Text = "&Test";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new EventHandler(this.ButtonTest_Click);
            //
            // buttonClearLog
            //
            this.buttonClearLog.Location = new Point(93, 334);
            this.buttonClearLog.Name = "buttonClearLog";
            this.buttonClearLog.Size = new Size(75, 23);
            this.buttonClearLog.TabIndex = 8;
            this.buttonClearLog.Text = "Clear &Log";
            this.buttonClearLog.UseVisualStyleBackColor = true;
            this.buttonClearLog.Click += new EventHandler(this.ButtonClearLog_Click);
            //
            // DataDistributionManagerForm
            //
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(664, 360);
            this.ControlBox = false;
            this.Controls.Add(this.buttonClearLog);
            this.Controls.Add(this.textBoxInformation);
            this.Controls.Add(this.groupBoxServers);
            this.Controls.Add(this.buttonExport);
            this.Controls.Add(this.buttonTest);
            this.Controls.Add(this.buttonUnbind);
            this.Controls.Add(this.buttonBind);
            this.Controls.Add(this.dataGridProgressLog);
            this.Controls.Add(this.checkBoxLoging);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataDistributionManagerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Data Distribution";
            this.Load += new EventHandler(this.DataDistributionManager_Load);
            ((ISupportInitialize)(this.dataGridProgressLog)).EndInit();
            this.groupBoxServers.ResumeLayout(false);
            this.groupBoxServers.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Notification Event Handler
        /// <summary>
        /// Handle incoming Handshake Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleLocalHandshakeEvent(object sender, HandshakeEventArgs e)
        {
            // local=true marks the first bind stage; a success message here starts configuration
            // in the reverse direction.
            this.ActionInvoke(() => UpdateNotifications(e, true));
        }

        /// <summary>
        /// Handle incoming Handshake Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandleRemoteHandshakeEvent(object sender, HandshakeEventArgs e)
        {
            // local=false marks the second bind stage; a success message here completes the
            // binding.
            this.ActionInvoke(() => UpdateNotifications(e, false));
        }

        /// <summary>
        /// Handle incoming Configuration Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLocalConfigurationEvent(object sender, HandshakeEventArgs e)
        {
            // Only the local endpoint configuration reports through this handler, so it always
            // passes local=true.
            this.ActionInvoke(() => UpdateConfigurationNotifications(e, true));
        }

        /// <summary>
        /// Handle incoming Disconnect Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLocalDisconnectEvent(object sender, HandshakeEventArgs e)
        {
            // First unbind stage: success here starts the disconnect on the remote side.
            this.ActionInvoke(() => UpdateDisconnectNotifications(e, true));
        }

        /// <summary>
        /// Handle incoming Disconnect Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleRemoteDisconnectEvent(object sender, HandshakeEventArgs e)
        {
            // Second unbind stage: its messages are only shown and logged.
            this.ActionInvoke(() => UpdateDisconnectNotifications(e, false));
        }

        /// <summary>
        /// Handle incoming Test Message Events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleTestMessageEvent(object sender, DistributionNotificationEventArgs e)
        {
            // Notification and error events from both controllers arrive here, so the handler
            // cannot tell which controller raised an event.
            this.ActionInvoke(() => UpdateTestMessageNotifications(e));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initialize startup variables.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataDistributionManager_Load(object sender, EventArgs e)
        {
            // The guard covers the checkbox change below. Setting Checked to false raises
            // CheckedChanged, which hides the log controls and makes the form 170 shorter.
            this.initialisingSelections = true;

            this.localEndpointConfigured = false;

            this.checkBoxLoging.Checked = false;

            this.initialisingSelections = false;

            // Starts the endpoint setup. Its reply, through HandleLocalConfigurationEvent, decides
            // whether the action buttons become enabled.
            ConfigureLocal();
        }

        /// <summary>
        /// Collect and set the selected options
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // The binding is stored whatever result holds. The manager flags the requester and
            // master databases and adds each connection once, by Identifier.
            dataDistributionManager.SetDataDistributionBinding((DatabaseConnection)textBoxLocal.Tag, (DatabaseConnection)textBoxRemote.Tag);

            // Subscribers receive every connection the manager holds, not just this pair, cast to
            // ConnectionBase.
            UpdateSQLRaceConnections(this, new ConnectionEventArgs(dataDistributionManager.SqlRaceConnections.Select(s => (ConnectionBase)s).ToList()));

            DialogResult = result;

            Close();
        }

        private void ButtonHelp_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Export progress log to textfile and open.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonExport_Click(object sender, EventArgs e)
        {
            // Path.GetRandomFileName gives a name with a random extension, and ChangeExtension
            // swaps that for .txt, so the log lands in the temp folder as a text file.
            string tempFile = Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), "txt");
            using (StreamWriter outfile = File.CreateText(tempFile))
            {
                foreach (EventData logEntry in progressLogData)
                {
                    // An entry containing a run of dashes gets a blank line written before it to
                    // separate sections in the export.
                    if (logEntry.Message.Contains("---------------")) outfile.WriteLine();
                    outfile.WriteLine(logEntry.Message);
                }
                outfile.Close();
            }

            // Opens the exported file by passing its path to Process.Start.
            Process.Start(tempFile);
        }

        /// <summary>
        /// Configure the Distribution database by creating certificates from the existing keys of each other database,
        /// create grants and finally create logins.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonBind_Click(object sender, EventArgs e)
        {
            // If either connection is missing, the click does nothing and shows no message.
            if ((textBoxLocal.Tag != null) && (textBoxRemote.Tag != null))
            {
                try
                {
                    HandshakeConfigure localHandshake = new HandshakeConfigure(((DatabaseConnection)textBoxLocal.Tag).GetConnectionString(true));
                    HandshakeConfigure remoteHandshake = new HandshakeConfigure(((DatabaseConnection)textBoxRemote.Tag).GetConnectionString(true));

                    // Both handshakes report to the local handler, so a success message from
                    // either one starts the second stage with local=true.
                    localHandshake.NotificationEvent += HandleLocalHandshakeEvent;
                    remoteHandshake.NotificationEvent += HandleLocalHandshakeEvent;

                    // The local database is configured for the remote server's details. If the
                    // details come back null, the bind stops without a message.
                    DistributionServerDetails remoteDetails = remoteHandshake.GetDistributionServerDetails();
                    if (remoteDetails != null) localHandshake.ConfigureDistributionFor(remoteDetails);
                }

                catch (Exception ex)
                {
                    // The exception text is shown and logged, and result becomes Cancel until a
                    // later success sets OK.
                    UpdateInformationText(string.Format("Bind failed: {0}", ex.Message), true, true);
                    result = DialogResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Remove the certificate bindings to the local and remote service brokers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonUnbind_Click(object sender, EventArgs e)
        {
            if ((textBoxLocal.Tag != null) && (textBoxRemote.Tag != null))
            {
                try
                {
                    // Backslashes become underscores, as in the certificate names checked in
                    // UpdateNotifications; for example "HOST\INST" becomes "HOST_INST".
                    string name = ((DatabaseConnection)textBoxRemote.Tag).ServerName;
                    string serverName = name.Replace('\\', '_');

                    // The local database is disconnected from the remote server first. Its success
                    // reply, through HandleLocalDisconnectEvent, then disconnects the remote
                    // database from the local server.
                    HandshakeDisconnect handshake = new HandshakeDisconnect(((DatabaseConnection)textBoxLocal.Tag).GetConnectionString(true));
                    handshake.NotificationEvent += HandleLocalDisconnectEvent;
                    handshake.DisconnectFromServer(serverName);
                }

                catch (Exception ex)
                {
                    UpdateInformationText(string.Format("Unbind failed: {0}", ex.Message), true, true);
                    result = DialogResult.Cancel;
                }
            }
        }

        /// <summary>
        /// Test both endpoints using TestDistributionDefinition and a quick round trip from local to remote.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonTest_Click(object sender, EventArgs e)
        {
            try
            {
                // Resetting both flags makes each test count two fresh terminations.
                this.localTestReplyReceived = false;
                this.remoteTestReplyReceived = false;

                if (remoteController == null)
                {
                    // AllocateController returns the same controller for the same connection
                    // string, so repeated dialogs on one database share it.
                    remoteController = dataDistributionManager.AllocateController(((DatabaseConnection)textBoxRemote.Tag).GetConnectionString(true));
                    remoteController.NotificationEvent += HandleTestMessageEvent;
                    remoteController.ErrorEvent += HandleTestMessageEvent;
                }

                if (localController == null)
                {
                    localController = dataDistributionManager.AllocateController(((DatabaseConnection)textBoxLocal.Tag).GetConnectionString(true));
                    localController.NotificationEvent += HandleTestMessageEvent;
                    localController.ErrorEvent += HandleTestMessageEvent;
                }

                // The test is started from the local controller toward the remote server name, and
                // replies from both controllers are counted.
                TestDistributionDefinition def = new TestDistributionDefinition();
                localController.InitiateDistribution(def, ((DatabaseConnection)textBoxRemote.Tag).ServerName);
            }

            catch (Exception ex)
            {
                UpdateInformationText(string.Format("Test failed: {0}", ex.Message), true, true);
                result = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Clear the notification log
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonClearLog_Click(object sender, EventArgs e)
        {
            // ResetBindings is needed because clearing the list is not visible to the
            // BindingSource on its own.
            progressLogData.Clear();
            this.progressGridSource.ResetBindings(false);
        }

        /// <summary>
        /// Change the size of the form to show or hide the progress log
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxLoging_CheckedChanged(object sender, EventArgs e)
        {
            // 170 is the grid's height. Checking adds it to the form height and unchecking takes
            // it away, so a form of height H returns to H after a check and an uncheck.
            Size currentSize = this.Size;

            if (checkBoxLoging.Checked)
            {
                this.Size = new Size(currentSize.Width, currentSize.Height + 170);
                dataGridProgressLog.Visible = true;
                buttonExport.Visible = true;
                buttonClearLog.Visible = true;
            }

            else
            {
                buttonExport.Visible = false;
                buttonClearLog.Visible = false;
                dataGridProgressLog.Visible = false;
                this.Size = new Size(currentSize.Width, currentSize.Height - 170);
            }
        }

        /// <summary>
        /// Gets called when the value of the combo box's selected index changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored during Load. Otherwise the flag is cleared before the endpoint is
            // reconfigured, so the next configuration reply decides the buttons' state.
            if (!initialisingSelections)
            {
                this.localEndpointConfigured = false;
                ConfigureLocal();
            }
        }

        /// <summary>
        /// Gets called when the value of the combo box's selected index changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoteComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Update the form displaying the new event details
        /// </summary>
        /// <param name="e"></param>
        private void UpdateNotifications(HandshakeEventArgs e, bool local)
        {
            // Messages that are null or empty are dropped.
            if (!string.IsNullOrEmpty(e.Message))
            {
                string localName = ((DatabaseConnection)textBoxLocal.Tag).ServerName;
                string remoteName = ((DatabaseConnection)textBoxRemote.Tag).ServerName;

                // The server's existing-certificate error for either server name is treated as
                // success, so binding an already bound pair still moves on. The text must match
                // the message exactly, with the name built as "EndPointCertificate" plus the
                // server name with backslashes replaced by underscores.
                string remoteExistingMessage = "A certificate with name 'EndPointCertificate" + remoteName.Replace('\\', '_') + "' already exists or this certificate already has been added to the database.";
                string localExistingMessage = "A certificate with name 'EndPointCertificate" + localName.Replace('\\', '_') + "' already exists or this certificate already has been added to the database.";

                if (e.Message == "Successfully configured!" || e.Message.Contains(remoteExistingMessage) || e.Message.Contains(localExistingMessage))
                {
                    // First stage done (the local side is configured for the remote). Now the
                    // details read from the local database are used to configure the remote
                    // database.
                    if (local)
                    {
                        try
                        {
                            UpdateInformationText("Connection to remote server successfully configured.", true, true);

                            HandshakeConfigure localHandshake = new HandshakeConfigure(((DatabaseConnection)textBoxLocal.Tag).GetConnectionString(true));
                            HandshakeConfigure remoteHandshake = new HandshakeConfigure(((DatabaseConnection)textBoxRemote.Tag).GetConnectionString(true));

                            // These handshakes report with local=false, so their success ends the
                            // chain instead of starting it again.
                            localHandshake.NotificationEvent += HandleRemoteHandshakeEvent;
                            remoteHandshake.NotificationEvent += HandleRemoteHandshakeEvent;

                            DistributionServerDetails remoteDetails = localHandshake.GetDistributionServerDetails();
                            if (remoteDetails != null) remoteHandshake.ConfigureDistributionFor(remoteDetails);
                        }

                        catch (Exception ex)
                        {
                            UpdateInformationText(string.Format("Configure failed: {0}", ex.Message), true, true);
                        }
                    }

                    else
                    {
                        // Second stage done: both directions are configured, so result becomes OK.
                        UpdateInformationText("Connection to local server successfully configured.", true, true);

                        UpdateInformationText("Binding completed successfully.", true, true);
                        result = DialogResult.OK;
                    }
                }

                else UpdateInformationText(e.Message, true, true);
            }
        }

        /// <summary>
        /// Update the form displaying the new event details
        /// </summary>
        /// <param name="e"></param>
        private void UpdateConfigurationNotifications(HandshakeEventArgs e, bool local)
        {
            if (!string.IsNullOrEmpty(e.Message))
            {
                // An endpoint that already exists counts as configured. The message is logged but
                // not shown (display=false).
                if (e.Message == "Successfully configured!" || e.Message.EndsWith("'ServiceBrokerEndPoint' already exists."))
                {
                    if (local)
                    {
                        localEndpointConfigured = true;
                        UpdateInformationText("Local Service Broker EndPoint configured.", false, true);
                    }
                }

                else if (e.Message == "Drop server endpoint completed successfully")
                {
                    // After the endpoint is dropped, the local endpoint is configured again, and
                    // the reply to that returns here.
                    if (local)
                    {
                        // Reconfigure the endpoint
                        ConfigureLocal();
                    }
                }

                else UpdateInformationText(e.Message, true, true);
            }

            // Updated on every event, including empty messages, so the buttons follow the current
            // flag.
            buttonTest.Enabled = localEndpointConfigured;
            buttonBind.Enabled = localEndpointConfigured;
            buttonUnbind.Enabled = localEndpointConfigured;
        }

        /// <summary>
        /// Update the form displaying the new event details
        /// </summary>
        /// <param name="e"></param>
        private void UpdateDisconnectNotifications(HandshakeEventArgs e, bool local)
        {
            if (!string.IsNullOrEmpty(e.Message))
            {
                // Every disconnect message is shown and logged before it is checked for
                // completion.
                UpdateInformationText(e.Message, true, true);

                if (e.Message == "Disconnection completed successfully.")
                {
                    if (local)
                    {
                        try
                        {
                            // After a local unbind the endpoint itself is still present, so the
                            // action buttons stay usable.
                            localEndpointConfigured = true;

                            string name = ((DatabaseConnection)textBoxLocal.Tag).ServerName;
                            string serverName = name.Replace('\\', '_');

                            UpdateInformationText("Local Service Broker EndPoint unbind complete.", false, true);

                            // Reverse direction: the remote database drops the local server, named
                            // with backslashes replaced by underscores.
                            HandshakeDisconnect handshake = new HandshakeDisconnect(((DatabaseConnection)textBoxRemote.Tag).GetConnectionString(true));
                            handshake.NotificationEvent += HandleRemoteDisconnectEvent;
                            handshake.DisconnectFromServer(serverName);
                        }

                        catch (Exception ex)
                        {
                            UpdateInformationText(string.Format("Disconnect failed: {0}", ex.Message), true, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update the form displaying the new event details
        /// </summary>
        /// <param name="e"></param>
        private void UpdateTestMessageNotifications(DistributionNotificationEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Message))
            {
                // Each test message also goes to the debug output, besides the information box and
                // the log.
                Debug.WriteLine(e.Message);

                UpdateInformationText(e.Message, true, true);

                // Only terminations count. The first sets the local flag and the second declares
                // success; a third or later termination does nothing until Test resets the flags.
                // The flags count arrivals in order, not which controller sent them.
                if (e.DialogueStatus == DistributionDialogStatus.TerminatedStatus)
                {
                    if (!localTestReplyReceived)
                    {
                        this.localTestReplyReceived = true;
                    }

                    else if (!remoteTestReplyReceived)
                    {
                        this.remoteTestReplyReceived = true;

                        UpdateInformationText("Test message succeeded.", true, true);
                        result = DialogResult.OK;
                    }
                }
            }
        }

        /// <summary>
        /// Create the required configuration files if they do not exist
        /// </summary>
        private void ConfigureLocal()
        {
            try
            {
                HandshakeConfigure handshake = new HandshakeConfigure(((DatabaseConnection)textBoxLocal.Tag).GetConnectionString(true));
                handshake.NotificationEvent += HandleLocalConfigurationEvent;
                // ServiceBrokerPort goes through Convert.ToInt32; if the conversion throws, the
                // catch below reports it as a connect failure.
                handshake.ConfigureServerEndpoint(Convert.ToInt32(((DatabaseConnection)textBoxLocal.Tag).ServiceBrokerPort));
            }

            catch (Exception ex)
            {
                // Failures here leave localEndpointConfigured unchanged, so the buttons stay as
                // they were.
                UpdateInformationText(string.Format("Connect failed: {0}", ex.Message), true, true);
            }
        }

        /// <summary>
        /// Update information (progress) text.
        /// </summary>
        /// <param name="text"></param>
        private delegate void TextInformationDelegate(string text, bool display, bool log);
        /// <summary>
        /// display writes the text to the information box, and log appends it to the grid; callers
        /// pick either or both.
        /// </summary>
        void UpdateInformationText(string text, bool display, bool log)
        {
            if (this.InvokeRequired)
            {
                // From a worker thread the call is re-run on the UI thread through Invoke, which
                // waits until it finishes.
                this.Invoke(new TextInformationDelegate(UpdateInformationText), new object[] { text, display, log });
            }

            else
            {
                if (display)
                {
                    this.textBoxInformation.Text = text;
                    // Refresh repaints at once, so each stage shows up even while the UI thread is
                    // busy.
                    this.textBoxInformation.Refresh();
                }

                if (log)
                {
                    // Log the event
                    progressLogData.Add(new EventData { Message = text });

                    // Update the grid
                    this.progressGridSource.ResetBindings(false);
                    // Setting Position to Count moves past the end; the binding's currency manager
                    // clamps it, so the newest row becomes current.
                    this.progressGridSource.Position = this.progressGridSource.Count;
                    this.Refresh();
                }
            }
        }
        #endregion
    }
}
