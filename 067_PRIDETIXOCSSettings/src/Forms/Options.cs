using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS;

namespace PRIDETIX.OCS.Settings.Forms
{
    /// <summary>
    /// The options dialog: one grid row for each setting of this application or of All, with an
    /// editor laid over the value cell of the current row. OK applies the edited text to the
    /// settings and hands the whole list to the manager to save; Defaults asks the manager to
    /// reset the shown settings.
    /// </summary>
    public class Options : Base
    {
        public static event EventHandler<SettingsEventArgs> UpdateSettings;
        public static event EventHandler<SettingsEventArgs> ResetSettings;

        private readonly ApplicationIdentifier applicationIdentifier;
        private readonly DataGridView dataGridView;
        private readonly Label descriptionLabel;
        private List<Setting> settings;

        public Options(List<Setting> settings, ApplicationIdentifier applicationIdentifier)
        {
            this.applicationIdentifier = applicationIdentifier;
            Text = "Options";
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;

            dataGridView = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            dataGridView.Columns.Add("Setting", "Setting");
            dataGridView.Columns.Add("Value", "Value");
            dataGridView.Columns.Add("Unit", "Unit");
            dataGridView.CurrentCellChanged += (sender, e) => { UpdateControls(); ShowDescription(); };
            dataGridView.Scroll += (sender, e) => UpdateControls();
            dataGridView.SizeChanged += (sender, e) => UpdateControls();
            // The editors are placed in the grid's parent, over the grid.
            Panel gridPanel = new Panel { Dock = DockStyle.Fill };
            gridPanel.Controls.Add(dataGridView);

            descriptionLabel = new Label { Dock = DockStyle.Bottom, Height = 40 };

            Button okButton = new Button { Text = "OK" };
            okButton.Click += OkButton_Click;
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button defaultsButton = new Button { Text = "Defaults" };
            defaultsButton.Click += DefaultsButton_Click;
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
            buttonPanel.Controls.AddRange(new Control[] { cancelButton, okButton, defaultsButton });

            Controls.Add(gridPanel);
            Controls.Add(descriptionLabel);
            Controls.Add(buttonPanel);

            SetSettings(settings);
        }

        /// <summary>
        /// Shows the given settings, replacing the rows and editors. The manager calls this from
        /// its file watchers too, so a call from another thread is passed to the dialog's thread.
        /// </summary>
        internal void SetSettings(List<Setting> settings)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<List<Setting>>(SetSettings), settings);
                return;
            }
            this.settings = settings;
            ClearControls();
            dataGridView.Rows.Clear();
            foreach (Setting setting in settings.Where(x => x.ApplicationIdentifier == ApplicationIdentifier.All || x.ApplicationIdentifier == applicationIdentifier))
            {
                DataGridViewRow row = dataGridView.Rows[dataGridView.Rows.Add(setting.Identifier, setting.Value.ToString(), setting.Unit.ToString())];
                row.Tag = setting;
                Control editor = CreateEditor(setting);
                editor.Tag = new ControlTag(row, row.Cells[1], setting);
                editor.KeyPress += Control_KeyPress;
                editor.TextChanged += (sender, e) => row.Cells[1].Value = editor.Text;
                dataGridView.Parent.Controls.Add(editor);
                SettingControls.Add(editor);
            }
            UpdateControls();
            ShowDescription();
        }

        protected override DataGridView GetDataGridView()
        {
            return dataGridView;
        }

        protected override void RestoreControlText(Control control)
        {
            control.Text = ((ControlTag)control.Tag).Setting.Value.ToString();
        }

        /// <summary>
        /// True/false and enumerated settings are chosen from a list; every other setting is typed.
        /// </summary>
        private static Control CreateEditor(Setting setting)
        {
            Type valueType = setting.Value.GetType();
            if (setting.Unit == Setting.SettingUnit.TrueFalse || valueType.IsEnum)
            {
                ComboBox comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                comboBox.Items.AddRange(valueType.IsEnum ? Enum.GetNames(valueType) : new object[] { bool.TrueString, bool.FalseString });
                comboBox.SelectedItem = setting.Value.ToString();
                return comboBox;
            }
            return new TextBox { Text = setting.Value.ToString() };
        }

        private void ShowDescription()
        {
            descriptionLabel.Text = (dataGridView.CurrentRow?.Tag as Setting)?.Description;
        }

        /// <summary>
        /// A value that fails validation is reported and its row selected, and the dialog stays
        /// open.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            foreach (Control control in SettingControls)
            {
                ControlTag controlTag = (ControlTag)control.Tag;
                try
                {
                    controlTag.Setting.Update(control.Text);
                }
                catch (Setting.ValidateSettingException exception)
                {
                    MessageBox.Show(exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    dataGridView.CurrentCell = controlTag.Cell;
                    return;
                }
            }
            UpdateSettings?.Invoke(this, new SettingsEventArgs(settings));
            DialogResult = DialogResult.OK;
        }

        private void DefaultsButton_Click(object sender, EventArgs e)
        {
            ResetSettings?.Invoke(this, new SettingsEventArgs(SettingControls.Select(control => ((ControlTag)control.Tag).Setting).ToList()));
        }
    }
}
