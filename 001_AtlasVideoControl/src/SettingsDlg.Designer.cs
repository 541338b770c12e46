namespace AtlasVideoControl
{
    partial class SettingsDlg
    {
        private System.Windows.Forms.Label labelFile;
        private System.Windows.Forms.TextBox textBoxFile;
        private System.Windows.Forms.Label labelStream;
        private System.Windows.Forms.ComboBox comboBoxStream;
        private System.Windows.Forms.Label labelBaseDir;
        private System.Windows.Forms.TextBox textBoxBaseDir;
        private System.Windows.Forms.Label labelOffset;
        private System.Windows.Forms.NumericUpDown numericOffset;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        private void InitializeComponent()
        {
            this.labelFile = new System.Windows.Forms.Label();
            this.textBoxFile = new System.Windows.Forms.TextBox();
            this.labelStream = new System.Windows.Forms.Label();
            this.comboBoxStream = new System.Windows.Forms.ComboBox();
            this.labelBaseDir = new System.Windows.Forms.Label();
            this.textBoxBaseDir = new System.Windows.Forms.TextBox();
            this.labelOffset = new System.Windows.Forms.Label();
            this.numericOffset = new System.Windows.Forms.NumericUpDown();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericOffset)).BeginInit();
            this.SuspendLayout();
            this.labelFile.Location = new System.Drawing.Point(12, 15);
            this.labelFile.Size = new System.Drawing.Size(110, 20);
            this.labelFile.Text = "Video file:";
            this.textBoxFile.Location = new System.Drawing.Point(128, 12);
            this.textBoxFile.Size = new System.Drawing.Size(250, 20);
            this.labelStream.Location = new System.Drawing.Point(12, 43);
            this.labelStream.Size = new System.Drawing.Size(110, 20);
            this.labelStream.Text = "Video stream:";
            this.comboBoxStream.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStream.Location = new System.Drawing.Point(128, 40);
            this.comboBoxStream.Size = new System.Drawing.Size(150, 21);
            this.labelBaseDir.Location = new System.Drawing.Point(12, 71);
            this.labelBaseDir.Size = new System.Drawing.Size(110, 20);
            this.labelBaseDir.Text = "Stream folder:";
            this.textBoxBaseDir.Location = new System.Drawing.Point(128, 68);
            this.textBoxBaseDir.Size = new System.Drawing.Size(250, 20);
            this.labelOffset.Location = new System.Drawing.Point(12, 99);
            this.labelOffset.Size = new System.Drawing.Size(110, 20);
            this.labelOffset.Text = "Time offset (s):";
            this.numericOffset.DecimalPlaces = 3;
            this.numericOffset.Location = new System.Drawing.Point(128, 96);
            this.numericOffset.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.numericOffset.Minimum = new decimal(new int[] { 86400, 0, 0, -2147483648 });
            this.numericOffset.Size = new System.Drawing.Size(100, 20);
            this.buttonOk.Location = new System.Drawing.Point(222, 130);
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.ButtonOkClick);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(303, 130);
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(390, 165);
            this.Controls.Add(this.labelFile);
            this.Controls.Add(this.textBoxFile);
            this.Controls.Add(this.labelStream);
            this.Controls.Add(this.comboBoxStream);
            this.Controls.Add(this.labelBaseDir);
            this.Controls.Add(this.textBoxBaseDir);
            this.Controls.Add(this.labelOffset);
            this.Controls.Add(this.numericOffset);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.numericOffset)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
