/*
 * Extends the host recorder contract with server selection, the current session and car number
 * choice.
 */
namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    using System.Collections.Generic;
    using Api.Recorders;

    internal interface ITelraVex : IRecorder
    {
        IList<string> AvailableServerList { get; }
        string Server { get; set; }
        IElbetiaSession Session { get; set; }
        IList<int> AvailableCarNumberList { get; }
        /// <summary>
        /// AvailableServerList has no setter, so this call is the contract's only way to change it.
        /// </summary>
        void RefreshAvailableServerList();
        int CarNumber { get; set; }
    }
}
