/*
 * Lists the button sets a message dialog can offer the user.
 */
namespace PRIDETIX.SqlRace.UI.Services.Dialog
{
    public enum DialogButton
    {
        OK,

        OKCancel,

        YesNo,

        YesNoCancel
    }
}
