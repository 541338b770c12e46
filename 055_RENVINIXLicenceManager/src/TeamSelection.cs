/*
 * A dialog that lists team names from a service response and turns the user's choice back into
 * that team's key. The constructor fills the list and keeps the full key/value array in the list's
 * Tag. Clicking Request looks up the selected text in that array and stores the matching key in
 * TeamId. The button's OK result then closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace RENVINIX.LicenceManager
{
  internal class TeamSelection : Form
  {
    #region " Fields "

    private System.ComponentModel.IContainer components = null;
    private Label labelStage1;
    private Button buttonRequest;
    private ListBox listTeams;

    #endregion " Fields "

    #region Constructor

    /// <summary>
    /// Entries keyed TEAM are not listed. The first entry's value becomes the label text, so an
    /// empty array throws here.
    /// </summary>
    public TeamSelection(LicenseService.KeyValuePairWSOfStringString[] teams)
    {
      InitializeComponent();
      // Set some sensible defaults
      this.buttonRequest.Enabled = false;
      // Set up the ListBox
      foreach (LicenseService.KeyValuePairWSOfStringString team in teams)
      {
        if (team.Key != "TEAM")
        {
          listTeams.Items.Add(team.Value);
        }
      }
      listTeams.Tag = teams;
      this.labelStage1.Text = teams[0].Value;
    }

    #endregion Constructor

    #region " Properties "

    /// <summary>
    /// Null before Request is clicked, and empty when no entry's value matches the selected text.
    /// </summary>
    public string TeamId { get; private set; }

    #endregion " Properties "

    #region " Events "

    #region " Request Click "

    private void ButtonRequest_Click(object sender, EventArgs e)
    {
      // Set the active team
      TeamId = string.Empty;
      LicenseService.KeyValuePairWSOfStringString[] teams = listTeams.Tag as LicenseService.KeyValuePairWSOfStringString[];
      if (teams != null)
      {
        foreach (LicenseService.KeyValuePairWSOfStringString team in teams)
        {
          // Matching is by display text, so when two entries share a value, the first one's key
          // wins.
          if (team.Value == listTeams.Text)
          {
            TeamId = team.Key;
            break;
          }
        }
      }
    }

    #endregion " Request Click "

    #region " Teams Index Changed "

    private void TeamsSelectedIndexChanged(object sender, EventArgs e)
    {
      // Request stays disabled until an item has been selected.
      buttonRequest.Enabled = true;
    }

    #endregion " Teams Index Changed "

    #endregion " Events "

    #region " Designer "

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.labelStage1 = new System.Windows.Forms.Label();
      this.buttonRequest = new System.Windows.Forms.Button();
      this.listTeams = new System.Windows.Forms.ListBox();
      this.SuspendLayout();
      // 
      // labelStage1
      // 
      this.labelStage1.AutoSize = true;
      this.labelStage1.Location = new System.Drawing.Point(12, 9);
      this.labelStage1.Name = "labelStage1";
      this.labelStage1.Size = new System.Drawing.Size(40, 13);
      this.labelStage1.TabIndex = 2;
      this.labelStage1.Text = "Select:";
      // 
      // buttonRequest
      // 
      this.buttonRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonRequest.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonRequest.Location = new System.Drawing.Point(114, 134);
      this.buttonRequest.Name = "buttonRequest";
      this.buttonRequest.Size = new System.Drawing.Size(75, 23);
      this.buttonRequest.TabIndex = 3;
      this.buttonRequest.Text = "&Request";
      this.buttonRequest.UseVisualStyleBackColor = true;
      this.buttonRequest.Click += new System.EventHandler(this.ButtonRequest_Click);
      // 
      // listTeams
      // 
      this.listTeams.FormattingEnabled = true;
      this.listTeams.Location = new System.Drawing.Point(12, 33);
      this.listTeams.Name = "listTeams";
      this.listTeams.Size = new System.Drawing.Size(279, 95);
      this.listTeams.TabIndex = 4;
      this.listTeams.SelectedIndexChanged += new System.EventHandler(this.TeamsSelectedIndexChanged);
      // 
      // TeamSelection
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(303, 166);
      this.Controls.Add(this.listTeams);
      this.Controls.Add(this.labelStage1);
      this.Controls.Add(this.buttonRequest);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "TeamSelection";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select Team:";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion " Designer "
  }
}
