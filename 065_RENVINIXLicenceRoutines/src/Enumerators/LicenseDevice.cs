namespace RENVINIX.LicenceRoutines.Enumerators
{
    /// <summary>
    /// Licence Device type
    /// </summary>
    internal enum LicenseDevice
    {
        /// <summary>
        /// Online Based Licence
        /// </summary>
        Ethernet = 0,
        /// <summary>
        /// Dongle is connected to the USB device.
        /// </summary>
        Dongle = 1,
    }
}
