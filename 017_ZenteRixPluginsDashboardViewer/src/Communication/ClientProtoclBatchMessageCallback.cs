/*
 * Callback signature that takes the stream holding a single sub-message.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication
{
	using System.IO;

	internal delegate void ClientProtoclBatchMessageCallback(Stream subMessageStream);
}
