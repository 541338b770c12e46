/*
 * String keys used to look up entries in session metadata dictionaries.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication
{
	internal static class SessionMetadataKeys
	{
		public const string ConnectionString = "ConnectionString";
		public const string EndTime = "EndTime";
		public const string Identifier = "Identifier";
		/// <summary>
		/// The value is "SessionKey", not "Key".
		/// </summary>
		public const string Key = "SessionKey";
		public const string LapCount = "LapCount";
		public const string StartTime = "StartTime";
		public const string TimeOfRecording = "TimeOfRecording";
	}
}
