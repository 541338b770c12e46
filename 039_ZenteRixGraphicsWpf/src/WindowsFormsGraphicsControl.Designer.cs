namespace ZenteRix.Graphics.Wpf
{
    partial class WindowsFormsGraphicsControl
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label debugInfo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Required method for Designer support - do not modify 
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.debugInfo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // debugInfo
            // 
            this.debugInfo.AutoSize = true;
            this.debugInfo.BackColor = System.Drawing.Color.Transparent;
            this.debugInfo.Location = new System.Drawing.Point(3, 0);
            this.debugInfo.Name = "debugInfo";
            this.debugInfo.Size = new System.Drawing.Size(71, 17);
            this.debugInfo.TabIndex = 0;
            this.debugInfo.Text = "debugInfo";
            // 
            // WindowsFormsGraphicsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.debugInfo);
            this.Name = "WindowsFormsGraphicsControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
