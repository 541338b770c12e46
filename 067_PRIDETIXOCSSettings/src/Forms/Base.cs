/*
 * Overlays editor controls on the cells of a grid that a derived form supplies through
 * GetDataGridView, and keeps them in step with it. UpdateControls places each control over the
 * cell named in its ControlTag and shows only those in the current row whose setting is enabled.
 * ClearControls takes them all off the form again, and the key handler lets Enter return focus to
 * the grid and Escape hand the control to RestoreControlText.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PRIDETIX.OCS.Settings.Forms
{
    public class Base : Form
    {
        /// <summary>
        /// This is the install path that should be used if the program is running as a service
        /// </summary>
        internal const string HomeFolder = @"C:\Program Files\Fabrikam Controls\ATLAS V8";

        /// <summary>
        /// Base form is usual for setting forms
        /// </summary>
        public Base()
        {
            SettingControls = new List<Control>();
        }

        /// <summary>
        /// Every control here must carry a ControlTag in its Tag, because UpdateControls unboxes it
        /// directly and any other Tag throws.
        /// </summary>
        protected List<Control> SettingControls { get; set; }

        /// <summary>
        /// The base returns null, and UpdateControls, ClearControls and Control_KeyPress all use
        /// the result, so a derived form must override this before calling them.
        /// </summary>
        protected virtual DataGridView GetDataGridView()
        {
            return null;
        }

        protected virtual void RestoreControlText(Control control)
        {
        }

        protected virtual void UpdateControls()
        {
            DataGridView dataGridView = GetDataGridView();
            foreach (Control control in SettingControls)
            {
                ControlTag controlTag = (ControlTag)control.Tag;
                Rectangle rectangle = dataGridView.GetCellDisplayRectangle(controlTag.Cell.ColumnIndex, controlTag.Cell.RowIndex, true);
                // The cell rectangle is relative to the grid, so the grid's own location is added
                // to place the control in the grid's parent; a cell at (10,20) in a grid at (5,30)
                // puts the control at (15,50).
                Point controlLocation = new(rectangle.Location.X + dataGridView.Location.X, rectangle.Location.Y + dataGridView.Location.Y);
                control.Location = controlLocation;
                control.Size = rectangle.Size;

                bool enabled = true;
                // A tag built with a Path has no Setting, so its control counts as enabled.
                if (controlTag.Setting != null)
                {
                    enabled = controlTag.Setting.Enabled();
                }
                bool visible = dataGridView.CurrentRow == controlTag.Row && enabled;
                control.Visible = visible;
                if (visible)
                {
                    control.BringToFront();
                    control.Focus();
                }
            }
        }

        protected void ClearControls()
        {
            foreach (Control control in SettingControls)
            {
                GetDataGridView().Parent.Controls.Remove(control);
            }
            // The controls are taken off the grid's parent before the list is emptied, because
            // they can no longer be found once the list is cleared.
            SettingControls.Clear();
        }

        protected void Control_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 13) //return key pressed
            {
                e.Handled = true;
                GetDataGridView().Focus();
            }
            if (e.KeyChar == 27) //escape key pressed
            {
                e.Handled = true;
                RestoreControlText((Control)sender);
            }
        }
    }

    /// <summary>
    /// Links an editor control to its row and cell, and to either a Setting or a Path; each
    /// constructor sets the other one to null.
    /// </summary>
    internal struct ControlTag
    {
        internal DataGridViewRow Row;
        internal DataGridViewCell Cell;
        internal Setting Setting;
        internal Path Path;

        public ControlTag(DataGridViewRow row, DataGridViewCell cell, Setting setting)
        {
            Row = row;
            Cell = cell;
            Setting = setting;
            Path = null;
        }

        public ControlTag(DataGridViewRow row, DataGridViewCell cell, Path path)
        {
            Row = row;
            Cell = cell;
            Setting = null;
            Path = path;
        }
    }
}
