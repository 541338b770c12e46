namespace ZenteRix.Plugins.SurfaceMapDisplay.Enums
{
	// DO NOT CHANGE THIS ENUMERATION - it is used as an application preference
	internal enum AxisLabels
	{
		/// <summary>
		/// Persisted as a preference, so the order of these members must stay fixed.
		/// </summary>
		Name,
		Units,
		Both,
		None
	}
}
