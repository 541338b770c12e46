/*
 * Builds a SQL Race configuration set from parameters defined in code, keyed by subgroup under one
 * application group named parameterGroupName. Each parameter gets exactly one channel and, when
 * IsExist is false, its conversion and SQL Race parameter, followed by one commit. The first
 * overload numbers channels from 1 and adds diagnostic channels; the second starts at a given
 * channel id. Conversion names seen are kept per instance across calls.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.Programmatic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIDETIX.SqlRace.Domain;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

    public sealed class ConfigurationProcess : ConfigurationProcessBase
    {
        private readonly string parameterGroupName;
        /// <summary>
        /// Kept across calls, so a name seen in an earlier call is returned without being added
        /// again.
        /// </summary>
        private readonly IList<string> conversionIds = new List<string>();

        public ConfigurationProcess(string connection, string configurationName, string parameterGroupName) : base(connection, configurationName)
        {
            this.parameterGroupName = parameterGroupName;
        }

        public void AddConfigurationIntoDatabase(IDictionary<string, List<Parameter>> parameters, IReadOnlyCollection<ChannelDefinition> diagnosticChannelDefinitions)
        {
            this.ChannelId = 1;
            this.AddConfigurationObject(parameters, this.parameterGroupName);
            if (!this.IsExist)
            {
                if (diagnosticChannelDefinitions.Count > 0)
                {
                    this.CreateDiagnosticChannels(diagnosticChannelDefinitions);
                }
                this.ConfigurationSet.Commit();
            }
        }

        public void AddConfigurationIntoDatabase(IDictionary<string, List<Parameter>> parameters, uint channelId)
        {
            // Numbering continues from the caller's channelId; this overload creates no diagnostic
            // channels.
            this.ChannelId = channelId;
            this.AddConfigurationObject(parameters, this.parameterGroupName);
            if (!this.IsExist)
            {
                this.ConfigurationSet.Commit();
            }
        }

        private void AddConfigurationObject(IDictionary<string, List<Parameter>> parameters, string appGroupName)
        {
            var groupIds = parameters.Select(parameter => parameter.Key).ToList();
            // Added on every call, regardless of IsExist, with every subgroup key listed as a
            // group id.
            this.ConfigurationSet.AddGroup(new ApplicationGroup(this.parameterGroupName, this.parameterGroupName, groupIds));
            foreach (var subGroup in parameters)
            {
                // Every parameter in a subgroup uses this key as its channel name and as the input
                // to CreateIdentifier.
                string identifier = subGroup.Key;
                foreach (var parameter in subGroup.Value)
                {
                    // Runs even when IsExist, so names are still recorded; only insertion into the
                    // set is skipped inside.
                    string conversionId = this.AddConversion(parameter);
                    List<uint> channelIds = new List<uint>();
                    long channelFrequencyToInterval = new Frequency(parameter.Frequency).ToInterval();
                    if (!this.IsExist)
                    {
                        var channelDataSourceType = DataSourceConversion.GetDataSource(parameter.DataSource);
                        this.AddChannel(identifier, channelFrequencyToInterval, parameter.DataType, channelDataSourceType);
                    }
                    else
                    {
                        // No channel is added, so ChannelId is stepped here to keep one id per
                        // parameter.
                        this.ChannelId++;
                    }
                    // ChannelId - 1 is this parameter's single channel id after either branch;
                    // with the first overload and IsExist, ids run 1, 2, 3.
                    channelIds.Add(this.ChannelId - 1);

                    if (!this.IsExist)
                    {
                        this.AddParameters(identifier, parameter, channelIds, appGroupName, conversionId);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a conversion once per name and returns the name as the conversion id. A name
        /// already seen returns at once, whatever its type or values. An unknown type returns null,
        /// which becomes the parameter's conversion id.
        /// </summary>
        private string AddConversion(Parameter parameter)
        {
            switch (parameter.Conversion.Type)
            {
                case ConversionType.Rational:
                    if (this.conversionIds.Contains(parameter.Conversion.Name))
                    {
                        return parameter.Conversion.Name;
                    }
                    this.conversionIds.Add(parameter.Conversion.Name);
                    // Reads Values[0] to Values[5], so a rational conversion needs at least six
                    // values or this throws IndexOutOfRangeException.
                    var conversion = new RationalConversion(parameter.Conversion.Name, parameter.Units, parameter.Format, parameter.Conversion.Values[0], parameter.Conversion.Values[1], parameter.Conversion.Values[2], parameter.Conversion.Values[3], parameter.Conversion.Values[4], parameter.Conversion.Values[5]);
                    if (!this.IsExist)
                    {
                        this.ConfigurationSet.AddConversion(conversion);
                    }
                    return parameter.Conversion.Name;
                case ConversionType.Text:
                    if (this.conversionIds.Contains(parameter.Conversion.Name))
                    {
                        return parameter.Conversion.Name;
                    }
                    this.conversionIds.Add(parameter.Conversion.Name);
                    // Values and StringValues are passed as given, together with DefaultValue.
                    var textconversion = new TextConversion(parameter.Conversion.Name, parameter.Units, parameter.Format, parameter.Conversion.Values, parameter.Conversion.StringValues, parameter.Conversion.DefaultValue);
                    if (!this.IsExist)
                    {
                        this.ConfigurationSet.AddConversion(textconversion);
                    }
                    return parameter.Conversion.Name;
                case ConversionType.Formula:
                    if (this.conversionIds.Contains(parameter.Conversion.Name))
                    {
                        return parameter.Conversion.Name;
                    }
                    this.conversionIds.Add(parameter.Conversion.Name);
                    var formulaconversion = new FormulaConversion(parameter.Conversion.Name, parameter.Units, parameter.Format, parameter.Conversion.Formula, new FdlExpressionAdapter(FdlExpressionAdapter.FdlExpressionParameterName));
                    if (!this.IsExist)
                    {
                        this.ConfigurationSet.AddConversion(formulaconversion);
                    }
                    return parameter.Conversion.Name;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The mask is taken from the caller rather than computed, and the subgroup id list is
        /// empty.
        /// </summary>
        private void AddParameters(string identifier, Parameter parameter, List<uint> channelIds, string appGroupName, string conversionId)
        {
            var param = new PRIDETIX.SqlRace.Domain.Parameter(this.CreateIdentifier(identifier, appGroupName), parameter.Name, parameter.Description, parameter.PhysicalRange.Max, parameter.PhysicalRange.Min, parameter.WarningRange.Max, parameter.WarningRange.Min, 0.0, parameter.Mask, 0, conversionId, new List<string>(), channelIds, appGroupName, parameter.Format);
            // Only MsbFirst gives BigEndian; MsbLast and MsbUndefined both give LittleEndian.
            param.ByteOrder = (parameter.ByteOrder == (int)ByteOrder.MsbFirst) ? PRIDETIX.SqlRace.Enumerators.ByteOrderType.BigEndian : PRIDETIX.SqlRace.Enumerators.ByteOrderType.LittleEndian;
            this.ConfigurationSet.AddParameter(param);
        }
    }
}
