/*
 * A WinForms panel whose native window gets extended style bit 0x20, which takes effect when the
 * window handle is created.
 */
using System.Windows.Forms;

namespace ZenteRix.Plugins.VideoDisplay.UI
{
    internal sealed class TransparentPanel : Panel
    {
        #region System methods

        protected override CreateParams CreateParams
        {
            get
            {
                var createParams = base.CreateParams;
                createParams.ExStyle |= 0x20;
                return createParams;
            }
        }

        #endregion System methods
    }
}
