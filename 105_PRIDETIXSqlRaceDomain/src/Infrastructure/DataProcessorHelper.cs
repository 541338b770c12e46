/*
 * Adds NaN samples with Good status at the last and next timestamps to mark a gap in parameter
 * data. Whether it does so depends on the channel's data source type.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    internal class DataProcessorHelper
    {
        internal static void AddMissingSample(IParameterData parameterData, long lastTimestamp, long nextTimestamp, ChannelDataSourceType channelDataSource)
        {
            // Measured and DefaultToLastValue sources skip PreStored requests, while Constant
            // always gets both samples. Any other source type adds nothing.
            switch (channelDataSource)
            {
                case ChannelDataSourceType.Measured:
                case ChannelDataSourceType.DefaultToLastValue:
                    if (parameterData.RequestType != RequestType.PreStored)
                    {
                        parameterData.AddSample(double.NaN, lastTimestamp, DataStatusType.Good);
                        parameterData.AddSample(double.NaN, nextTimestamp, DataStatusType.Good);
                    }
                    break;
                case ChannelDataSourceType.Constant:
                    //For constant, we create a dummy parameter so no need to check for range start/end time
                    parameterData.AddSample(double.NaN, lastTimestamp, DataStatusType.Good);
                    parameterData.AddSample(double.NaN, nextTimestamp, DataStatusType.Good);
                    break;
            }
        }

    }
}
