namespace AtlasVideoControl
{
    partial class VideoControl
    {
        private System.ComponentModel.IContainer components;
        private AxWMPLib.AxWindowsMediaPlayer MediaPlayer;
        private System.Windows.Forms.Timer timerDefault;
        private System.Windows.Forms.Button buttonSettings;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoControl));
            this.timerDefault = new System.Windows.Forms.Timer(this.components);
            this.buttonSettings = new System.Windows.Forms.Button();
            this.MediaPlayer = new AxWMPLib.AxWindowsMediaPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.MediaPlayer)).BeginInit();
            this.SuspendLayout();
            // 
            // timerDefault
            // 
            this.timerDefault.Tick += new System.EventHandler(this.TimerDefaultTick);
            // 
            // buttonSettings
            // 
            this.buttonSettings.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.buttonSettings.Location = new System.Drawing.Point(267, 322);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(75, 23);
            this.buttonSettings.TabIndex = 5;
            this.buttonSettings.Text = "Settings...";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new System.EventHandler(this.ButtonSettingsClick);
            // 
            // MediaPlayer
            // 
            this.MediaPlayer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.MediaPlayer.Enabled = true;
            this.MediaPlayer.Location = new System.Drawing.Point(0, 0);
            this.MediaPlayer.Margin = new System.Windows.Forms.Padding(0);
            this.MediaPlayer.Name = "MediaPlayer";
            this.MediaPlayer.OcxState = (System.Windows.Forms.AxHost.State)resources.GetObject("MediaPlayer.OcxState");
            this.MediaPlayer.Size = new System.Drawing.Size(350, 350);
            this.MediaPlayer.TabIndex = 0;
            this.MediaPlayer.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.MediaPlayerPlayStateChange);
            this.MediaPlayer.Move += new System.EventHandler(this.VideoControlMove);
            this.MediaPlayer.PositionChange += new AxWMPLib._WMPOCXEvents_PositionChangeEventHandler(this.MediaPlayerPositionChange);
            // 
            // VideoControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.MediaPlayer);
            this.Name = "VideoControl";
            this.Size = new System.Drawing.Size(350, 350);
            this.HandleDestroyed += new System.EventHandler(this.VideoControlHandleDestroyed);
            this.Move += new System.EventHandler(this.VideoControlMove);
            this.SizeChanged += new System.EventHandler(this.VideoControlSizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.MediaPlayer)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
