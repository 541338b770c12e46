/*
 * Builds the data service manager once, on first request, and exports it. The discovered data
 * services and settings UIs are held as lazy imports until then. At that point the getter locks,
 * creates the manager, forces creation of each data service that has a settings UI with the same
 * metadata name, and gives the manager every settings UI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.DataServices;
using PRIDETIX.SqlRace.DataServices.Interfaces;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    class DataServicesAdapter
    {
        private readonly IEnumerable<Lazy<IDataService, IDataServiceMetadata>> dataServices;
        private readonly IEnumerable<Lazy<IDataServiceSettingsUI, IDataServiceUIMetadata>> dataServiceUis;
        private DataServiceManager dataServiceManager;
        private readonly object locker = new object();

        [ImportingConstructor]
        public DataServicesAdapter(
            [ImportMany]IEnumerable<Lazy<IDataService, IDataServiceMetadata>> dataServices, 
            [ImportMany]IEnumerable<Lazy<IDataServiceSettingsUI, IDataServiceUIMetadata>> dataServiceUis)
        {
            this.dataServices = dataServices;
            this.dataServiceUis = dataServiceUis;
        }

        [Export]
        public IDataServiceManager DataServiceManager
        {
            get
            {
                GetDataServiceManager();
                
                return dataServiceManager;
            }
        }

        private void GetDataServiceManager()
        {
            // The lock makes concurrent first reads build the manager only once; later reads find
            // it set and return it.
            lock (locker)
            {
                if (dataServiceManager == null)
                {
                    DataServices.DataServiceManager.InitializedByComposition = true;

                    var dataServiceManagerInstance = DataServices.DataServiceManager.CreateDataServiceManager();
                    dataServiceManager = dataServiceManagerInstance;

                    InitializeDataServices();

                    // Every UI is created here, so an exception from a UI's construction leaves
                    // the getter, whereas data service failures are only logged.
                    dataServiceManagerInstance.ConfigureServiceUis(dataServiceUis.Select(x => x.Value).ToList());
                }
            }
        }

        private void InitializeDataServices()
        {
            var dataServiceInstances = new List<IDataService>();

            // Pairs every data service with every UI of the same name, so a service with no
            // matching UI is never created and one matched by two UIs is visited twice; reading
            // Value creates the instance, and any failure is logged and skipped.
            foreach (var dataService in
                from dataService in dataServices
                from dataServiceUi in dataServiceUis
                where dataService.Metadata.Name == dataServiceUi.Metadata.Name
                select dataService)
            {
                try
                {
                    dataServiceInstances.Add(dataService.Value);
                }
                catch (Exception ex)
                {
                    Log.Warn("Could not initialize data service {0}. Exception: {1}", dataService.Metadata.Name, ex);
                }
            }
        }
    }
}
