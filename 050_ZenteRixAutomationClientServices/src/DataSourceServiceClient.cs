/*
 * COM-visible client that lists service connections, reusing the lazy proxy and the static
 * one-shot Call helpers of its base.
 */
namespace ZenteRix.Automation.Client.Services
{
    using System.Runtime.InteropServices;

    using Api;
    using Api.Models;

    using Interface;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDataSourceServiceClient))]
    [Guid("9C08B241-BCFF-4957-97AC-11F56E1C4DB2")]
    [ProgId("ATLAS10.DataSourceServiceClient")]
    public sealed class DataSourceServiceClient :
        AutomationServiceClientNoCallbackBase<DataSourceServiceClient, IDataSourceService>, IDataSourceServiceClient
    {
        #region Public Methods (1)

        /// <summary>
        /// The first call opens the channel. It throws ConnectionFailedException if none can be
        /// made, and any service fault propagates.
        /// </summary>
        public ServiceConnection[] GetServiceConnections() { return AutomationService.GetServiceConnections(); }

        #endregion Public Methods
    }
}
