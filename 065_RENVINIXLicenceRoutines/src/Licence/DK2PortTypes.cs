namespace RENVINIX.LicenceRoutines.Licence 
{
	/// <summary>
	/// These are the available port types a dongle device can use.
	/// </summary>
	internal enum DK2PortTypes : ushort
	{	
		/// <summary>
		/// Local parallel port (LPT device)
		/// </summary>
		PORTTYPE_LPT     = 0x0001,

		/// <summary>
		/// Network port
		/// </summary>
		PORTTYPE_NETWORK = 0x0002,

		/// <summary>
		/// Special virtual file
		/// </summary>
		PORTTYPE_SPECIAL = 0X0003,

		/// <summary>
		/// Universal Serial Bus port 
		/// </summary>
		PORTTYPE_USB     = 0x0004
	}
}
