namespace PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS
{
	/// <summary>
	/// The OCS applications. A setting belongs to one application, or to All; the name also names
	/// each application's settings folder and file.
	/// </summary>
	public enum ApplicationIdentifier
	{
		All,
		Base_System,
		Base_Server,
		OCS_Message_Logger,
		OCS_Analysis,
		ATLAS_Installation_Management
	}
}
