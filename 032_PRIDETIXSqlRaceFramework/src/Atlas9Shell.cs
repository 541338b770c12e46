/*
 * Static entry point that initialises the shell with data service extensions only, using the
 * executing assembly's folder and an instance-specific configuration; it later tears down the
 * metrics service and the data service manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Framework
{
    public sealed class Atlas9Shell
    {
        public static void Initialize(string instanceName)
        {
            Compose(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), instanceName);
        }

        internal static void Compose(string binPath, string instanceName)
        {
            var configurationContainer = new ConfigurationContainer(instanceName);

            Shell.Initialize(ExtensionType.DataServices, binPath, configurationContainer, new List<Assembly>());
        }

        public static IMetricsService GetMetricsService()
        {
            // Returns a new dummy instance on each call; no locator lookup is involved.
            return new DummyMetricsService();
        }

        public static void TearDown()
        {
            // Each disposal has its own try block, so a failure while disposing metrics still lets
            // the data service manager be disposed.
            try
            {
                ServiceLocator.GetInstance<IMetricsService2>().Dispose();
            }
            catch (Exception ex)
            {
                Log.Error("Shell.TearDown exception: {0}", ex);
            }

            try
            {
                DataServices.DataServiceManager.CreateDataServiceManager().Dispose();
            }
            catch (Exception ex)
            {
                Log.Error("Shell.TearDown exception: {0}", ex);
            }
        }
    }
}
