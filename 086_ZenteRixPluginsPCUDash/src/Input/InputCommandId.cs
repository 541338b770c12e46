using System;

namespace ZenteRix.Plugins.PCUDash.Input;

/// <summary>
/// Specifies the identifiers for commands.
/// </summary>
internal static class InputCommandId
{
	/// <summary>
	/// Show the debug dialog.
	/// </summary>
	public static readonly Guid ShowDebug = new("2D03AC3B-D0A3-4C63-A507-0BF6B24A737B");
}
