using System;
using System.ComponentModel;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRaceDistribution.Messaging;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// Groups the state of one distribution. As a struct, a copy taken from a collection holds its
    /// own field values, and changing it leaves the stored entry unchanged.
    /// </summary>
    public struct StructDataDistribution
    {
        public Guid                     Key;
        public string                   FromConnection;
        public string                   ToConnection;
        public string                   ServerName;
        public Guid                     DialogueId;
        public BackgroundWorker         Worker;
        public DistributionType         Type;
        public DistributionController   LocalController;
        public DistributionController   RemoteController;
        public Session                  LocalSession;
        public Session                  RemoteSession;
    }

    /// <summary>
    /// Pairs a connection string with the controller allocated for it.
    /// </summary>
    public struct StructDistributionController
    {
        public string                   Connection;
        public DistributionController   Controller;
    }
}
