/*
 * Lists the answers a dialog can return, including None alongside button choices.
 */
namespace PRIDETIX.SqlRace.UI.Services.Dialog
{
    public enum DialogResponse
    {
        Cancel,

        No,

        None,

        OK,

        Yes
    }
}
