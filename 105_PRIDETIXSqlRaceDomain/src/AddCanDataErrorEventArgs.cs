/*
 * Carries the bus id, data source, message and session key that describe a failure to add CAN
 * data.
 */
using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain;

public class AddCanDataErrorEventArgs : EventArgs
{
    public ushort BusId { get; set; }        

    public ChannelDataSourceType ChannelDataSource { get; set; }

    public string Message { get; set; }

    public SessionKey SessionKey { get; set; }
}
