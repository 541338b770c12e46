namespace ZenteRix.Plugins.Recorders.Interfaces
{
    using System;
    using ZenteRix.Api;

    /// <summary>
    /// Holds the SQL Race listener address and port and reports whether they are valid.
    /// </summary>
    public interface ISqlRaceListenerConfigurationViewModel
    {
        event EventHandler<ValueChangedEventArgs<bool>> IsValidChanged;

        string ServerListenerIpAddress { get; set; }

        int ServerListenerPort { get; set; }

        void ValidateProperties();
    }
}
