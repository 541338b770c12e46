/*
 * Builds a diagnostic configuration set in a database. The constructor either finds that the named
 * set already exists and sets IsExist, or creates the set into ConfigurationSet. Derived classes
 * then call CreateDiagnosticChannels. It registers one shared 1-to-1 conversion and one group,
 * then for each definition adds a channel numbered from the shared ChannelId counter and a
 * parameter bound to that channel.
 */
using PRIDETIX.SqlRace.Domain;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Enumerators;

namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    public abstract class ConfigurationProcessBase
    {
        private const string Simple1To1DiagnosticConversionName = "1to1Diagnostic";
        private const string DiagnosticGroup = "Diagnostic";
        private const string DiagnosticChannelFormat = "%d";

        /// <summary>
        /// When the set already exists, ConfigurationSet is never assigned and stays null, so the
        /// Add methods can only be used after construction left IsExist false.
        /// </summary>
        protected ConfigurationProcessBase(string connection, string configurationName)
        {
            DatabaseConnectionInformation connectionInformation = new DatabaseConnectionInformation(connection);
            ConfigurationSetManager configurationSetManager = new ConfigurationSetManager();
            if (configurationSetManager.Exists(connectionInformation, configurationName))
            {
                IsExist = true;
                return;
            }

            ConfigurationSet = configurationSetManager.Create(connection, configurationName, true);
            IsExist = false;
        }

        /// <summary>
        /// Joins the two names with a colon when an app name is given, so ("Speed", "Diag") gives
        /// "Speed:Diag"; a null or empty app name returns the parameter name alone.
        /// </summary>
        protected string CreateIdentifier(string parameterName, string appName)
        {
            if (!string.IsNullOrEmpty(appName))
            {
                return parameterName + ':' + appName;
            }

            return parameterName;
        }

        /// <summary>
        /// Uses the current ChannelId as the new channel's id and then advances it, so ids run
        /// consecutively from the counter's starting value; a data type missing from
        /// DataTypeConversion maps to the target enum's default value.
        /// </summary>
        protected void AddChannel(string channelName, long frequencyInNanoSec, DataType dataType, ChannelDataSourceType dataSource)
        {
            var channel = new PRIDETIX.SqlRace.Domain.Channel(ChannelId, channelName, frequencyInNanoSec, DataTypeConversion.GetDataType(dataType), dataSource, "", false);
            ConfigurationSet.AddChannel(channel);
            ChannelId++;
        }

        protected void CreateDiagnosticChannels(IEnumerable<ChannelDefinition> channelDefinitions)
        {
            ConfigurationSet.AddConversion(PRIDETIX.SqlRace.Domain.RationalConversion.CreateSimple1To1Conversion(Simple1To1DiagnosticConversionName, "", DiagnosticChannelFormat));
            ApplicationGroup group = new ApplicationGroup(DiagnosticGroup, DiagnosticGroup, new List<string>());
            ConfigurationSet.AddGroup(group);

            foreach (var channelDefinition in channelDefinitions)
            {
                AddChannel(channelDefinition.Identifier, 0, channelDefinition.DataType, ChannelDataSourceType.RowData);
                AddDiagnosticParameter(channelDefinition.Identifier, channelDefinition.Name, channelDefinition.Description);
            }
        }

        private void AddDiagnosticParameter(string identifier, string name, string description)
        {
            // ChannelId - 1 is the id that AddChannel just used, so this must run straight after
            // AddChannel for the parameter to point at its own channel.
            List<uint> channelIds = new List<uint> { ChannelId - 1 };
            Parameter parameter = new Parameter(identifier, name, description, 100000,
                0, 100000, 0, 0, uint.MaxValue, 0, Simple1To1DiagnosticConversionName,
                new List<string>(), channelIds, DiagnosticGroup, DiagnosticChannelFormat);

            ConfigurationSet.AddParameter(parameter);
        }

        protected uint ChannelId;

        protected ConfigurationSet ConfigurationSet;

        protected bool IsExist;
    }
}
