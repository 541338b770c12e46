/*
 * Turns a deserialised SessionConfiguration into a SQL Race configuration set.
 * AddConfigurationIntoDatabase walks each application group, AddAppGroups recurses through
 * subgroups, and AddConfigurationObject adds each parameter's conversion, channels and parameter.
 * Every signal appends a ChannelDataInfo to the caller's list, and parameters named for the
 * session identifier get their channel ids mapped. When IsExist is set, no ConfigurationSet call,
 * AddChannel or Commit runs, but channel ids are still counted and both lists still filled.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    using PRIDETIX.SqlRace.Domain;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
    using System;
    using System.Collections.Generic;
    using System.IO;

    public sealed class ConfigurationProcess : ConfigurationProcessBase
    {
        private const int BitsInByte = sizeof(byte) * 8;
        /// <summary>
        /// 255, the mask used for any signal under eight bits.
        /// </summary>
        private const uint ByteMask = byte.MaxValue;
        /// <summary>
        /// Caller-owned list: one entry is appended per signal, even when IsExist, and it is never
        /// cleared here.
        /// </summary>
        private readonly IList<ChannelDataInfo> channelDataInfos;
        /// <summary>
        /// Conversion ids this instance has already added, shared by every call on it.
        /// </summary>
        private readonly IList<string> conversionIds = new List<string>();
        /// <summary>
        /// Parameter names whose channel id lists are recorded in
        /// ChannelToParamIdForSessionIdentifier.
        /// </summary>
        private readonly IList<string> parameterIdsInSessionIdentifier;

        public ConfigurationProcess(string connection, string configurationName, IList<ChannelDataInfo> channelDataInfos, IList<string> parameterIdsInSessionId) : base(connection, configurationName)
        {
            this.channelDataInfos = channelDataInfos;
            this.parameterIdsInSessionIdentifier = parameterIdsInSessionId;
        }

        /// <summary>
        /// Keys are per-parameter channel id lists; List&lt;uint&gt; compares by reference, so a
        /// lookup needs the same list instance.
        /// </summary>
        public Dictionary<IList<uint>, string> ChannelToParamIdForSessionIdentifier { get; private set; }

        public void AddConfigurationIntoDatabase(SessionConfiguration sessionConfiguration, IReadOnlyCollection<ChannelDefinition> diagnosticChannelDefinitions)
        {
            // Numbering restarts at 1 on every call; when IsExist, signals are numbered 1, 2, 3 in
            // walk order.
            this.ChannelId = 1;

            // Replaced on each call, so it holds only the latest configuration's entries.
            ChannelToParamIdForSessionIdentifier = new Dictionary<IList<uint>, string>();
            
            // Adding Application Groups
            foreach (var appGroup in sessionConfiguration.ApplicationGroups)
            {
                ApplicationGroup applicationGroup = new ApplicationGroup(appGroup.Key, appGroup.Key);
                List<string> parameterSubGroupIds = new List<string>();

                this.AddAppGroups(appGroup.Key, appGroup.Value.SubGroups, parameterSubGroupIds, applicationGroup, sessionConfiguration.Conversions);

                // AddAppGroups appends its first subgroup id to the list it is given, so this
                // fresh list keeps the application group's own parameters out of any subgroup.
                parameterSubGroupIds = new List<string>();

                // Adding Parameters
                this.AddConfigurationObject(appGroup.Value.Parameters, parameterSubGroupIds, sessionConfiguration.Conversions, appGroup.Key);

                if (!this.IsExist)
                {
                    this.ConfigurationSet.AddGroup(applicationGroup);
                }
            }

            if (!this.IsExist)
            {
                if (diagnosticChannelDefinitions.Count > 0)
                {
                    this.CreateDiagnosticChannels(diagnosticChannelDefinitions);
                }
                this.ConfigurationSet.Commit();
            }
        }

        /// <summary>
        /// Depth-first walk that keeps parameterSubGroupIds as the chain of subgroup ids from the
        /// top down. Example: subgroup A containing B, then sibling C: A's parameters get [A], B's
        /// get [A, B], and C's get [C].
        /// </summary>
        private void AddAppGroups(string appGroupName, Dictionary<string, Group> subGroups, List<string> parameterSubGroupIds, ParameterGroup parentGroup, IReadOnlyDictionary<string, Interface.IConversion> conversions)
        {
            foreach (var subGroup in subGroups)
            {
                string identifier = this.CreateIdentifier(subGroup.Key, appGroupName);
                var atlasParameter = new ParameterGroup(identifier, subGroup.Key);
                // The subgroup is attached to its parent object even when IsExist; only
                // registration with the set is skipped.
                parentGroup.AddSubGroup(atlasParameter);

                if (!this.IsExist)
                {
                    this.ConfigurationSet.AddParameterGroup(atlasParameter);
                }

                parameterSubGroupIds.Add(identifier);
                this.AddConfigurationObject(subGroup.Value.Parameters, parameterSubGroupIds, conversions, appGroupName);
                // The recursion receives a copy of the list, so its additions are not visible
                // here.
                this.AddAppGroups(appGroupName, subGroup.Value.SubGroups, new List<string>(parameterSubGroupIds), atlasParameter, conversions);
                List<string> parameterGroupList = new List<string>();
                // Drops the last entry, giving a new list for the next sibling.
                for (int i = 0; i < parameterSubGroupIds.Count - 1; i++)
                {
                    parameterGroupList.Add(parameterSubGroupIds[i]);
                }
                parameterSubGroupIds = parameterGroupList;
            }
        }

        /// <summary>
        /// For each parameter: add its conversion, add one channel per signal while recording
        /// ChannelDataInfo, compute the mask, then add the parameter and, if its name is tracked,
        /// map its channel ids.
        /// </summary>
        private void AddConfigurationObject(Dictionary<string, Parameter> parameters, List<string> parameterSubGroupIds, IReadOnlyDictionary<string, Interface.IConversion> conversions, string appGroupName)
        {
            foreach (var parameter in parameters)
            {
                // Used only when IsExist is false, and then AddConversion overwrites it.
                string conversionId = parameter.Value.ConversionName;
                if (!this.IsExist)
                {
                    this.AddConversion(parameter.Value, conversions, out conversionId);
                }
                uint paramMask = 0;
                List<uint> channelIds = new List<uint>();
                foreach (var signal in parameter.Value.Signals)
                {
                    long channelFrequencyToInterval = new Frequency(signal.Frequency).ToInterval();
                    if (!this.IsExist)
                    {
                        var channelDataSourceType = DataSourceConversion.GetDataSource(signal.DataSource);
                        this.AddChannel(signal.SignalName, channelFrequencyToInterval, signal.DataType, channelDataSourceType);
                    }
                    else
                    {
                        // No channel is added here, so ChannelId is stepped directly to keep one
                        // id per signal.
                        this.ChannelId++;
                    }
                    // After either branch, ChannelId - 1 is taken as this signal's channel id.
                    channelIds.Add(this.ChannelId - 1);
                    ChannelDataInfo channelDataInfo = new ChannelDataInfo(signal.NumBits, signal.StartByte, signal.StartBit, this.ChannelId - 1, channelFrequencyToInterval, signal.DataType);
                    this.channelDataInfos.Add(channelDataInfo);

                    if (!this.IsExist) // Params mask calculation for configuration db
                    {
                        // Each signal overwrites paramMask, so the last signal decides. Under
                        // eight bits the mask is 255; from eight bits up CalculateMask uses
                        // NumBits and StartBit.
                        paramMask = signal.NumBits < BitsInByte ? ByteMask : GenericApis.CalculateMask(signal.NumBits, signal.StartBit);
                    }
                }

                if (!this.IsExist)
                {
                    this.AddParameters(parameter, channelIds, parameterSubGroupIds, appGroupName, paramMask, conversionId);
                }

                if (this.parameterIdsInSessionIdentifier.Contains(parameter.Value.Name))
                {
                    this.ChannelToParamIdForSessionIdentifier[channelIds] = parameter.Value.Name;
                }
            }
        }

        /// <summary>
        /// Only rational conversions with exactly six coefficients are accepted; anything else,
        /// including a name absent from the dictionary or an entry ConversionConverter left null,
        /// throws InvalidDataException. The id appends "_" and the units when set, e.g. "Lin" with
        /// units "kPa" gives "Lin_kPa".
        /// </summary>
        private void AddConversion(Parameter parameter, IReadOnlyDictionary<string, Interface.IConversion> conversion, out string conversionId)
        {
            conversion.TryGetValue(parameter.ConversionName, out Interface.IConversion conversionInDict);
            if (conversionInDict == null)
            {
                throw new InvalidDataException("Invalid conversion.");
            }
            if (conversionInDict.Type == Common.Configuration.ConversionType.Rational)
            {
                var rationalConversion = conversionInDict as Common.Configuration.RationalConversion;
                if (rationalConversion == null || rationalConversion.Coefficients.Length != 6)
                {
                    throw new InvalidDataException("Invalid rational conversion coefficients.");
                }
                conversionId = parameter.ConversionName;
                if (!string.IsNullOrEmpty(parameter.Units))
                {
                    conversionId += "_" + parameter.Units;
                }
                if (this.conversionIds.Contains(conversionId))
                {
                    return;
                }
                this.conversionIds.Add(conversionId);
                var rational = new PRIDETIX.SqlRace.Domain.RationalConversion(conversionId, parameter.Units, parameter.Format, rationalConversion.Coefficients[0], rationalConversion.Coefficients[1], rationalConversion.Coefficients[2], rationalConversion.Coefficients[3], rationalConversion.Coefficients[4], rationalConversion.Coefficients[5]);
                this.ConfigurationSet.AddConversion(rational);
                return;
            }
            throw new InvalidDataException("Invalid conversion.");
        }


        /// <summary>
        /// Builds the SQL Race parameter from the file's name, description, ranges and format plus
        /// the computed mask, conversion id, subgroup chain and channel ids.
        /// </summary>
        private void AddParameters(KeyValuePair<string, Parameter> parameter, List<uint> channelIds, List<string> parameterSubGroupIds, string appGroupName, uint mask, string conversionId)
        {
            var param = new PRIDETIX.SqlRace.Domain.Parameter(this.CreateIdentifier(parameter.Value.Name, appGroupName), parameter.Value.Name, parameter.Value.Description, parameter.Value.PhysicalRange.Max, parameter.Value.PhysicalRange.Min, parameter.Value.WarningRange.Max, parameter.Value.WarningRange.Min, 0.0, mask, 0, conversionId, parameterSubGroupIds, channelIds, appGroupName, parameter.Value.Format);
            // A byte order name other than "MsbFirst" or "MsbLast" yields the default
            // ByteOrderType.
            param.ByteOrder = ByteOrderConversion.GetByteOrderType(parameter.Value.ByteOrder);
            this.ConfigurationSet.AddParameter(param);
        }
    }
}
