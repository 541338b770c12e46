using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Enumerators;
using Source = SELNEVO.Configuration;

namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    /// <summary>
    /// Turns the configuration of a mounted session (applications with their parameter groups,
    /// parameters, channels, conversions, event and error definitions) into the items of a SQL
    /// Race configuration set. Channel ids are taken as they are: the mount has moved them to the
    /// offsets they are bound at.
    /// </summary>
    internal static class MountedConfigurationSetBuilder
    {
        public static void AddTo(ConfigurationSet configurationSet, Source.Configuration configuration)
        {
            foreach (var application in configuration.GetApplications())
            {
                var groups = new List<ParameterGroup>();
                // Every nested group is flattened into this list, each naming its direct children.
                CollectGroups(application.GetChildParameterGroups(), groups);
                // An application with no description takes its name. The application group lists
                // only its top-level parameter groups.
                configurationSet.AddGroup(new ApplicationGroup(application.Name, application.Description ?? application.Name,
                    application.GetChildParameterGroups().Select(x => x.Identifier).ToList()));
                configurationSet.AddParameterGroups(groups);
            }

            // Conversions of a kind not handled below come back null and are dropped.
            configurationSet.AddConversions(configuration.GetConversions().Select(ToConversion).Where(x => x != null));
            configurationSet.AddChannels(configuration.GetChannels().Select(ToChannel));

            // Maps each parameter id to every group, at any depth, that lists it. A parameter
            // listed twice in one group gets that group twice.
            var groupsOfParameters = new Dictionary<string, List<string>>();
            foreach (var application in configuration.GetApplications())
            {
                CollectParameterGroups(application.GetChildParameterGroups(), groupsOfParameters);
            }

            foreach (var parameter in configuration.GetParameters())
            {
                // A parameter in no group gets an empty list, not null.
                var groupIdentifiers = groupsOfParameters.TryGetValue(parameter.Identifier, out var found) ? found : new List<string>();
                configurationSet.AddParameter(ToParameter(parameter, groupIdentifiers));
            }

            configurationSet.AddEventDefinitions(configuration.GetApplications().SelectMany(x => x.GetEventDefinitions())
                .Select(x => new EventDefinition(x.Id, x.Description, (EventPriorityType)x.Priority, x.ConversionNames.ToList(), x.ApplicationName)));
            configurationSet.AddErrorDefinitions(configuration.GetErrorDefinitions()
                .Select(x => new ErrorDefinition(x.Name, x.Group, x.CurrentErrorIdentifier, x.LoggedErrorIdentifier, x.Description, x.Bit)));
        }

        private static void CollectGroups(IEnumerable<Source.ParameterGroup> groups, List<ParameterGroup> into)
        {
            foreach (var group in groups)
            {
                var children = group.GetChildParameterGroups();
                into.Add(new ParameterGroup(group.Identifier, group.Description, children.Select(x => x.Identifier)));
                CollectGroups(children, into);
            }
        }

        private static void CollectParameterGroups(IEnumerable<Source.ParameterGroup> groups, Dictionary<string, List<string>> into)
        {
            foreach (var group in groups)
            {
                foreach (var parameter in group.GetChildParameters())
                {
                    if (!into.TryGetValue(parameter.Identifier, out var list))
                    {
                        into[parameter.Identifier] = list = new List<string>();
                    }

                    list.Add(group.Identifier);
                }

                CollectParameterGroups(group.GetChildParameterGroups(), into);
            }
        }

        private static ConversionBase ToConversion(Source.Conversion conversion)
        {
            switch (conversion)
            {
                case Source.RationalConversion rational:
                    return new RationalConversion(rational.Name, rational.Unit, rational.Format, rational.C1, rational.C2, rational.C3, rational.C4, rational.C5, rational.C6);
                case Source.TableConversion table:
                    return new TableConversion(table.Name, table.Unit, table.Format, table.RawValues, table.CalibratedValues, table.Interpolated);
                case Source.TextConversion text:
                    // Keys and values are taken from the same table and pair up by position.
                    return new TextConversion(text.Name, text.Unit, text.Format, text.Table.Keys.ToArray(), text.Table.Values.ToArray(), text.DefaultValue);
                case Source.FormulaConversion formula:
                    return new FormulaConversion(formula.Name, formula.Unit, formula.Format, formula.Formula);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Timestamped channels of the service are row data here: samples at their own times.
        /// </summary>
        private static Channel ToChannel(Source.Channel channel)
        {
            // Other data sources are cast by numeric value, so the two enums must keep matching
            // values; the same holds for DataType.
            var dataSource = channel.DataSource == Source.ChannelDataSource.Timestamped
                ? ChannelDataSourceType.RowData
                : (ChannelDataSourceType)channel.DataSource;
            // Channels get an empty description.
            return new Channel(channel.Id, channel.Name, channel.Interval, (DataType)channel.DataType, dataSource, string.Empty, channel.InMemory);
        }

        private static ParameterBase ToParameter(Source.Parameter parameter, List<string> groupIdentifiers)
        {
            // A virtual parameter without a function is built as a plain parameter with its
            // channel ids.
            if (parameter.Type == Source.ParameterType.VirtualParameter && parameter.Function != null)
            {
                // The argument order differs here: ConversionName comes before the bit masks,
                // while in Parameter it comes after them.
                return new VirtualParameter(parameter.Identifier, parameter.Name, parameter.Description, parameter.MaximumValue, parameter.MinimumValue,
                    parameter.WarningMaximumValue, parameter.WarningMinimumValue, parameter.OffsetValue, parameter.ConversionName, parameter.DataBitMask,
                    parameter.ErrorBitMask, parameter.Function.FunctionCode, (LanguageType)parameter.Function.LanguageType, parameter.ApplicationName, groupIdentifiers);
            }

            return new Parameter(parameter.Identifier, parameter.Name, parameter.Description, parameter.MaximumValue, parameter.MinimumValue,
                parameter.WarningMaximumValue, parameter.WarningMinimumValue, parameter.OffsetValue, parameter.DataBitMask, parameter.ErrorBitMask,
                parameter.ConversionName, groupIdentifiers, parameter.ChannelIds.ToList(), parameter.ApplicationName, parameter.FormatOverride, parameter.UnitOverride);
        }
    }
}
