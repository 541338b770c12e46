/*
 * Per-instance model settings: settable GUID, friendly name and enabled flag, plus a read-only
 * interval.
 */
using System;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public interface IModelSettings
{
    Guid InstanceId { get; set; }

    string FriendlyName { get; set; }

    int Interval { get; }

    bool Enabled { get; set; }
}
