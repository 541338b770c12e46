using System;
using PRIDETIX_OCS_GENERIC_DATA_INTERFACE;

namespace PRIDETIX_OCS_GENERIC_DECODE_INTERFACE
{
	/// <summary>
	/// A decoder that the data server program loads: it is handed the messages of its data stream
	/// and told when a recording starts and stops.
	/// </summary>
	public interface IDecodeInterface
	{
		/// <summary>
		/// One message of the decoder's stream, from the server or from a client.
		/// </summary>
		void HandleMsg(bool fromServer, byte[] data);

		/// <summary>
		/// A variable-length message of a recording session.
		/// </summary>
		void HandleVLM(IntPtr sessionHandle, byte[] data);

		void OnRecordStart(IntPtr sessionHandle, ushort recordingFlag);

		void OnRecordStop(IntPtr sessionHandle, ushort recordingFlag);

		/// <summary>
		/// Where the decoder stores what it decodes.
		/// </summary>
		void SetDecodePath(IntPtr sessionHandle, string path);

		void SetCallbackInterface(IDataCallbackInterface callBack);
	}
}
