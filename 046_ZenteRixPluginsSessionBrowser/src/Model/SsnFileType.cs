/*
 * Names two session file kinds, Ssn as 0 and Ssn2 as 1.
 */
namespace ZenteRix.Plugins.SessionBrowser.Model
{
    internal enum SsnFileType
    {
        Ssn = 0,
        Ssn2 = 1
    }
}
