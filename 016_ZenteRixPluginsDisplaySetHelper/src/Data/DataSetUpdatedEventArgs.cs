/*
 * Event data naming, by instance identifier, the display set whose data set was just rebuilt.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Data
{
    using System;

    public sealed class DataSetUpdatedEventArgs : EventArgs
    {
        #region Constructor
        public DataSetUpdatedEventArgs(Guid instanceIdentifier)
        {
            InstanceIdentifier = instanceIdentifier;
        }
        #endregion
        #region Public Properties
        public Guid InstanceIdentifier { get; }
        #endregion
    }
}
