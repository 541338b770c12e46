namespace PRIDETIX_OCS_ATLASCORE_INTEROP
{
	/// <summary>
	/// The managed side of the OCS message log.
	/// </summary>
	public class CTManagedMessageLog
	{
		/// <summary>
		/// How much the message log writes; chosen in the settings as a single value.
		/// </summary>
		public enum Detail
		{
			Minimal,
			Normal,
			Verbose
		}
	}
}
