/*
 * Declares settable filter and other-display identifiers, a display name and whether the active
 * display is available.
 */
namespace ZenteRix.Plugins.FilterDisplay.Common.Interfaces
{
    public interface IFilterViewModel
    {
        string FilterId { get; set; }

        string OtherDisplayFilterId { get; set; }

        string OtherDisplayName { get; set; }

        bool ActiveDisplayIsAvailable { get; set; }
    }
}
