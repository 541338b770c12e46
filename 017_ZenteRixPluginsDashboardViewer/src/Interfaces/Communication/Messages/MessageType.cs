/*
 * Protocol message type codes, each stored as a single byte in the range 200 to 207.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication.Messages
{
	// ReSharper disable InconsistentNaming
	// ReSharper disable UnusedMember.Global
	internal enum MessageType : byte
	{
		ErrorMessage = 200,
		ServerStatus = 201,
		SessionStatus = 202,
		ParameterData = 203,
		ParameterRequest = 204,
		Laps = 205,
		Batch = 206,
		Version = 207
	}
}
