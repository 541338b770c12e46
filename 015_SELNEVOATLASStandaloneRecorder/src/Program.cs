/*
 * Runs a console recorder from four arguments: a connection identifier, two values for library
 * initialisation, and an endpoint. After initialising the recording library, it copies the unlock
 * list directory from the current user's registry into the RDA config store. It then creates a
 * data-feed recorder, gives it the endpoint and database connection, enables auto record and polls
 * once a second until the recorder reports Stopped. On the way out it disables auto record and
 * stops recording on a task limited to 10 seconds, then shuts the library down.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using SELNEVO.ATLAS.Recording;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Domain;

namespace SELNEVO.ATLAS.StandaloneRecorder
{
    static class Program
    {
        private const int ErrorInvalidCommandLine = 1639;
        private const string UnlockListKey = "UnlockListSearchPath";
        private const string UnlockListRegKey = "ParameterUnlockListDir";
        private const string AtlasSettingsPath = "Software\\DorroTor Electronic Systems\\ATLAS\\9.0\\Preferences";

        [STAThread]
        static void Main(string[] args)
        {
            // The arguments are used in order: args[0] is the connection identifier, args[1] and
            // args[2] go to Initialise, and args[3] is the endpoint.
            if(args.Length != 4)
            {
                Console.WriteLine("Wrong number of command arguments passed");
                System.Environment.ExitCode = ErrorInvalidCommandLine;
                return;
            }
            Console.WriteLine("Initialising");
            // int.Parse throws on a non-numeric third argument instead of setting an exit code.
            if (!Recorders.Initialise(args[1], int.Parse(args[2]), "", "ExternalRecorderLog.txt", "ExternalConfigLog.txt"))
            {
                Console.WriteLine("Failed to initialise recorders");
                Environment.ExitCode = -1;
                return;
            }

            // Set Parameter Override file path
            string atlasPath;
            // A missing registry key or value leaves this empty, and that empty path is then
            // written to the config store if it differs.
            var myAtlasPath = string.Empty;
            RegistryKey regKey = Registry.CurrentUser;
            Core.TryGetRDASetting(UnlockListKey, out atlasPath);
            RegistryKey key = regKey?.OpenSubKey(AtlasSettingsPath);
            if (key != null)
            {
                myAtlasPath = key.GetValue(UnlockListRegKey)?.ToString() ?? string.Empty;
            }

            if (atlasPath != myAtlasPath)
                Core.CreateOrUpdateRDASetting(UnlockListKey, myAtlasPath);
            // The setting is read back so that the logged path is the value the store now holds.
            Core.TryGetRDASetting(UnlockListKey, out atlasPath);
            Console.WriteLine("RDA Unlock List Path (config) set to: " + atlasPath);


            // Extract database connection string
            string connectionString = args[0];

            Console.WriteLine("Setting up Recorder Instance");
            OOPDataFeedRecorder oopRecorder = Recorders.CreateOOPDataFeedRecorder();
            
            oopRecorder.SetEndPoint(args[3]);

            // The engine name comes from the enum's ToString, "SqLite" or "SQLServer". The raw
            // identifier is passed twice, and for a SQL Server identifier with no backslash the
            // built string is empty.
            if (oopRecorder.SetSQLRaceConnection(
                    Guid.NewGuid(),
                    ConnectionStringUtils.GetDbEngine(connectionString).ToString(),
                    connectionString,
                    connectionString,
                    ConnectionStringUtils.BuildDatabaseConnectionString(connectionString),
                    ImportPlaybackMode.SessionRetiming))
            {
                Console.WriteLine("Sql race connection correctly set to " + connectionString);
            }
            else
                Console.WriteLine("Unable to set sql race connection " + connectionString);

            // Failures here and above are only logged, and the process still goes on to the wait
            // loop.
            if (oopRecorder.SetAutoRecordEnabled(true))
            {
                Console.WriteLine("Auto record enabled");
            }
            else
                Console.WriteLine("Unable to start auto recording");

            // Main loop: blocks until the recorder has stopped
            Thread.Sleep(1000);
            try
            {
                // An exception while reading Status ends the wait and falls through to the stop
                // sequence.
                while (oopRecorder.Status != RecorderState.Stopped)
                {
                    Thread.Sleep(1000);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            //Stop recording if user has closed the export any way
            if(!Task.Run(() =>
            {  
                // Running this as a task lets Wait(10000) cap it at 10 seconds. On timeout only a
                // message is printed and shutdown goes ahead while the task may still run.
                oopRecorder.SetAutoRecordEnabled(false);
                oopRecorder.StopRecording();
            }).Wait(10000))
            {
                Console.WriteLine("Error - timeout while stopping the recorder.");
            }
            Thread.Sleep(1000);
            // Called on every path that got past a successful Initialise.
            Recorders.Shutdown();
        }
    }
}
