using System;

namespace PRIDETIX.SqlRace.Framework
{
	/// <summary>
	/// Describes the various different types of SQL Race framework extension.
	/// </summary>
	[Flags]
	public enum ExtensionType : uint
	{
		/// <summary>
		/// No specific type.
		/// </summary>
		None = 0x0,

		/// <summary>
		/// The type must be recorder-based
		/// </summary>
		Recorders = 0x1,

		/// <summary>
		/// The type must be DataService-based
		/// </summary>
		DataServices = 0x2,

		/// <summary>
		/// The extension is to be hosted within the Management Studio
		/// </summary>
		ManagementStudioPlugins = 0x4,

		/// <summary>
		/// All types are fair game.
		/// </summary>
		All = 0xFFFFFFFF
	}
}
