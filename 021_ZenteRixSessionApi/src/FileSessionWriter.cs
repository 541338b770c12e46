using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZalviTo;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// FileSessionWriter class to write the session file to specified file path. 
    /// </summary>
    public class FileSessionWriter : BaseSessionWriter
    {
        /// <summary>
        /// Native writer that receives every conversion, group, parameter, channel and data block.
        /// </summary>
        private readonly AtlasSessionApiIntropManaged atlasSessionApiIntrop;
        private bool isDisposed;

        /// <summary>
        /// Constructor to create instance of FileSessionWriter.
        /// </summary>
        /// <param name="filePath">filePath of the session file</param>
        /// <exception cref="System.ArgumentNullException">If session file path is null or empty.</exception>
        /// <exception cref="System.IO.FileLoadException">If native session file could not be instantiated for the specified file path.</exception>
        public FileSessionWriter(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw (new ArgumentNullException("filePath", "File path can not be null or empty."));
            }
            // Channel numbering for this writer starts at 1.
            NextChannelNumber = 1;

            // The path is trimmed only after the null or empty check. A whitespace-only path
            // therefore reaches CreateSession as an empty string.
            filePath = filePath.Trim();

            atlasSessionApiIntrop = new AtlasSessionApiIntropManaged();
            if (!atlasSessionApiIntrop.CreateSession(filePath))
            {
                throw (new System.IO.FileLoadException("Unable to create session. Dlls might be missing from executable folder.", filePath));
            }
        }

        /// <summary>
        /// Method to add lap in Session.
        /// explict parameters from public API have been adjusted from base class to avoid ambiguity with managed-unmanaged interface calls
        /// </summary>
        /// <param name="number">Lap number</param>
        /// <param name="time">Lap timestamp</param>
        /// <param name="type">Lap type</param>
        public override void AddLap(int number, long time, LapType type)
        {
            // The native call takes the time first and the number second, which is the reverse of
            // this method's parameter order.
            atlasSessionApiIntrop.AddLap(time, number, (byte)type);
        }

        /// <summary>
        /// Method to commit parameters. Calling CommitParameters is very important and must happen before anything!
        /// This step will take care of parsing parameters, making channels and creating association between each of them.
        /// </summary>
        public override void CommitParameters()
        {
            // Commit runs only once. Later calls return without sending anything again.
            if (Committed)
                return;

            // Session details are written before any conversions or parameters.
            UpdateSessionDetails();

            // Each group identifier maps to a scratch list of subgroups. The list is cleared and
            // reused for every parameter in that group.
            var groupNodeDictionary = Groups.ToDictionary(group => group.Identifier, group => new List<string>());
            foreach (var conversionPair in Conversions)
            {
                RationalConversion conversion = conversionPair.Value as RationalConversion;
                if (conversion != null)
                {
                    atlasSessionApiIntrop.AddRationalConversion(conversion.Identifier, conversion.Units, conversion.Format, conversion.Coefficients.ToArray());
                }
                else
                {
                    TextConversion textConversion = conversionPair.Value as TextConversion;
                    if (textConversion != null)
                    {
                        atlasSessionApiIntrop.AddTextConversion(textConversion.Identifier, textConversion.Units, textConversion.Format, textConversion.LookupTable.Count, textConversion.LookupTable.Keys.ToArray(),
                                                                    textConversion.LookupTable.Values.ToArray(), textConversion.DefaultValue);
                    }
                }
            }

            Dictionary<uint, List<string>> channelIdParameters = new Dictionary<uint, List<string>>();
            Dictionary<string, List<string>> groupIdParameterIds = new Dictionary<string, List<string>>();
            foreach (Parameter parameter in Parameters)
            {
                // Parameter can not be created if there is no channel otherwise Session interop wrapper will crash!
                if (parameter.Channels.Count > 0)
                {
                    List<string> subGroups;
                    if (groupNodeDictionary.TryGetValue(parameter.Group, out subGroups))
                    {
                        // The list is refilled with this parameter's subgroups, leaving out the
                        // parameter's own group.
                        subGroups.RemoveRange(0, subGroups.Count);
                        subGroups.AddRange(parameter.SubGroups.Where(paramSubGroup => paramSubGroup != parameter.Group));
                    }
                    // subGroups stays null when the parameter's group is not among Groups. In that
                    // case no subgroup nodes are created.
                    if (parameter.SubGroups.Count > 0 && subGroups != null)
                    {
                        for (int j = 0; j < subGroups.Count; j++)
                        {
                            List<string> subGroup = null;
                            if (j < subGroups.Count)
                            {
                                // The walk goes from the end of the list. With [A,B,C]: j=0 adds C
                                // on its own, j=1 adds B with child C, and j=2 adds A with child
                                // B. This builds the chain bottom-up.
                                var count = (j == 0) ? 1 : 2;
                                subGroup = subGroups.GetRange(subGroups.Count - j - 1, count);
                            }
                            if (subGroup != null && subGroup.Count == 1)
                            {
                                atlasSessionApiIntrop.AddGroup(subGroup[0], subGroup[0], null);
                            }
                            else if (subGroup != null && subGroup.Count > 1)
                            {
                                IReadOnlyList<string> structureIds = new List<string> {subGroup[1]};
                                atlasSessionApiIntrop.AddGroup(subGroup[0], subGroup[0], structureIds);
                            }
                        }
                    }
                    IReadOnlyList<string> child = null;
                    // Only the parameter's own group is used. Its first subgroup is recorded under
                    // the group identifier. child ends up as the last subgroup, or as the group's
                    // identifier when there are no subgroups.
                    foreach (Group group in Groups)
                    {
                        if (group.Identifier != parameter.Group)
                        {
                            continue;
                        }
                        List<string> paramSubGroups;
                        groupNodeDictionary.TryGetValue(parameter.Group, out paramSubGroups);
                        if (paramSubGroups != null && paramSubGroups.Count > 0)
                        {
                            var subGroupId = paramSubGroups.GetRange(0, 1);
                            List<string> paramIdsInNode;
                            if (!groupIdParameterIds.TryGetValue(group.Identifier, out paramIdsInNode))
                            {
                                paramIdsInNode = new List<string>();
                            }
                            if (!paramIdsInNode.Contains(subGroupId[0]))
                            {
                                paramIdsInNode.Add(subGroupId[0]);
                                groupIdParameterIds[group.Identifier] = paramIdsInNode;
                            }

                            var range = paramSubGroups.GetRange(paramSubGroups.Count - 1, 1);
                            child = range;
                        }
                        else
                        {
                            child = new List<string> {group.Identifier};
                            if (!groupIdParameterIds.ContainsKey(group.Identifier))
                            {
                                groupIdParameterIds[group.Identifier] = new List<string>();
                            }
                        }
                    }
                    // Only the first channel in enumeration order sets the data type. Every channel
                    // of the parameter is linked to it below.
                    var channelsEnumerator = parameter.Channels.Values.GetEnumerator();
                    channelsEnumerator.MoveNext();
                    var dataTypeEnum = Convert.ToInt32(channelsEnumerator.Current.DataType);
                    atlasSessionApiIntrop.AddParameter(parameter.Identifier, parameter.Conversion.Identifier, parameter.Name, parameter.Description, parameter.Format, child, dataTypeEnum,
                        parameter.PhysicalRange.Lower, parameter.PhysicalRange.Upper, parameter.WarningRange.Lower, parameter.WarningRange.Upper, parameter.Operations.DataMask, parameter.Operations.ErrorMask);

                    foreach (var paramChannel in parameter.Channels.Values)
                    {
                        List<string> parametersId;
                        if (!channelIdParameters.TryGetValue(paramChannel.Id, out parametersId))
                        {
                            channelIdParameters[paramChannel.Id] = new List<string> {parameter.Identifier};
                        }
                        else
                        {
                            parametersId.Add(parameter.Identifier);
                        }
                    }
                }
            }
            // Top-level group nodes are added after all parameters, each carrying the subgroup ids
            // collected for it.
            foreach (var pair in groupIdParameterIds)
            {
                atlasSessionApiIntrop.AddGroup(pair.Key, pair.Key, pair.Value);
            }
            List<ChannelInfo> addChannelInfos = new List<ChannelInfo>();
            foreach (KeyValuePair<uint, Channel> channelIdPair in Channels)
            {
                ChannelInfo channelInfo = new ChannelInfo();

                // Only periodic channels are allowed to save into session file...
                if (channelIdPair.Value.DataSource != DataSource.Periodic)
                {
                    throw (new InvalidEnumArgumentException("Only periodic channels are allowed."));
                }
                var dataTypeEnum = Convert.ToInt32((MappedDataType) Enum.Parse(typeof(MappedDataType), channelIdPair.Value.DataType.ToString()));
                var dataSourceEnum = Convert.ToInt32(MappedDataSource.Periodic);
                // A channel that no committed parameter uses is not added.
                List<string> channelParameterIds;
                if (!channelIdParameters.TryGetValue(channelIdPair.Value.Id, out channelParameterIds))
                {
                    continue;
                }
                foreach (string parameterId in channelParameterIds)
                {
                    channelInfo.channelId = channelIdPair.Value.Id;
                    channelInfo.dataType = dataTypeEnum;
                    channelInfo.interval = channelIdPair.Value.Interval;
                    channelInfo.dataSource = dataSourceEnum;
                    channelInfo.paramId = parameterId;
                    addChannelInfos.Add(channelInfo);
                }
            }
            atlasSessionApiIntrop.AddChannels(addChannelInfos);
            
            Committed = true;
        }

        /// <summary>
        /// Method to update session details in session file.
        /// </summary>
        private void UpdateSessionDetails()
        {
            List<string> keys = new List<string>();
            List<string> values = new List<string>();
            foreach (var pair in SessionItems)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
            atlasSessionApiIntrop.AddSessionDetails(keys, values);
        }

        /// <summary>
        /// Method to dump all the periodic channel data into the session file.
        /// </summary>
        /// <param name="channelNumber">ID of the channel to which this data belongs</param>
        /// <param name="timestamp">Timestamp in nanoseconds for start of data block.</param>
        /// <param name="count">Count of samples in the data block</param>
        /// <param name="data">byte array containing the block of data</param>
        protected override void DoWritePeriodicData(uint channelNumber, long timestamp, int count, byte[] data)
        {
            // The byte count passed is the full array length. A null data array throws here.
            atlasSessionApiIntrop.AddChannelData(channelNumber, timestamp, count, data, data.Length);
        }

        /// <summary>
        /// Method to close the file session.
        /// </summary>
        /// <param name="extension">extension for session</param>
        public override void CloseSession(string extension = "ssn")
        {
            // Update session detail before... closing file
            UpdateSessionDetails();
            // Details are written again so that items added after commit are saved. This happens
            // even if the writer is already disposed.
            if (!isDisposed)
            {
                atlasSessionApiIntrop.CloseSession(extension);
                isDisposed = true;
            }
            Dispose();
        }

        /// <summary>
        /// Method to clean various resources used by this writer.
        /// </summary>
        public override void Dispose()
        {
            // Dispose closes the native file with the default extension unless CloseSession already closed it.
            if (!isDisposed)
            {
                atlasSessionApiIntrop.CloseSession("ssn");
            }
            isDisposed = true;
        }
    }
}
