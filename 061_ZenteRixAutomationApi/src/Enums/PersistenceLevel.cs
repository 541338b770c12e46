using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>Represents the persistence level of the recorder.</summary>
    [ComVisible( true )]
    [Guid( "56BDDD75-1A69-4E75-A546-07E21C911195" )]
    public enum PersistenceLevel
    {
        /// <summary>Persist data locally (to the hard drive).</summary>
        Local       = 1,
        /// <summary>Persist data to the current workbook.</summary>
        Workbook    = 2
    }
}
