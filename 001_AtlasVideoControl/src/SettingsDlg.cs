using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AtlasVideoControl
{
    /// <summary>
    /// The video settings of one display, kept in the user properties of the ATLAS workbook under the
    /// display's name: the video file (played from the session start), or else a stream (1 to 16, whose
    /// clips the session's start and stop events name) with the folder holding its clips, and the time
    /// offset in seconds. OK writes them back; the control then reloads them.
    /// </summary>
    public partial class SettingsDlg : Form
    {
        /// <summary>
        /// Stream 0 plays the video file; streams 1 to 16 are those the start and stop event tags number.
        /// </summary>
        private static readonly IDictionary<int, string> StreamNames =
            Enumerable.Range(0, 17).ToDictionary(stream => stream, stream => stream == 0 ? "None (video file)" : "Stream " + stream);

        private readonly string displayName;
        private readonly ATLAS.Workbook workbook;

        public SettingsDlg(string displayName)
        {
            InitializeComponent();

            this.displayName = displayName;
            Text = "Video Settings - " + displayName;
            comboBoxStream.Items.AddRange(StreamNames.Values.Cast<object>().ToArray());

            workbook = (ATLAS.Workbook)new ATLAS.Application().Workbook;
            textBoxFile.Text = AtlasUserProperties.GetUserProperty<string>(workbook, displayName + "_VideoFile");
            comboBoxStream.SelectedItem = StreamNames[AtlasUserProperties.GetUserProperty<int>(workbook, displayName + "_VideoStream")];
            textBoxBaseDir.Text = AtlasUserProperties.GetUserProperty<string>(workbook, displayName + "_VideoBaseDir");
            numericOffset.Value = (decimal)AtlasUserProperties.GetUserProperty<double>(workbook, displayName + "_VideoTimeOffset");
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            AtlasUserProperties.SetUserProperty(workbook, displayName + "_VideoFile", textBoxFile.Text);
            AtlasUserProperties.SetUserProperty(workbook, displayName + "_VideoStream", StreamNames.FindKeyByValue((string)comboBoxStream.SelectedItem));
            AtlasUserProperties.SetUserProperty(workbook, displayName + "_VideoBaseDir", textBoxBaseDir.Text);
            AtlasUserProperties.SetUserProperty(workbook, displayName + "_VideoTimeOffset", (double)numericOffset.Value);
            DialogResult = DialogResult.OK;
        }
    }
}
