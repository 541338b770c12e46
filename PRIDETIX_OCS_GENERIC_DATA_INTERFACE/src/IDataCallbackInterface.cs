namespace PRIDETIX_OCS_GENERIC_DATA_INTERFACE
{
	/// <summary>
	/// The callbacks that the data server program hands to a decoder: sending on its data stream,
	/// to the server or from the server to its clients, and telling the program of a session's state.
	/// </summary>
	public interface IDataCallbackInterface
	{
		/// <summary>
		/// True in the data server, false in a client.
		/// </summary>
		bool IsServer();

		/// <summary>
		/// The stream that the next messages go on.
		/// </summary>
		void SetStreamID(ushort streamId);

		/// <summary>
		/// A client's message to the server.
		/// </summary>
		void SendMsgToServer(byte[] data);

		/// <summary>
		/// The server's message to its clients on a stream.
		/// </summary>
		void SendStreamMsgToClients(byte[] data, ushort streamId);

		/// <summary>
		/// The server's message to its clients on a stream, ahead of the plain ones.
		/// </summary>
		void SendStreamPriorityMsgToClients(byte[] data, ushort streamId);

		/// <summary>
		/// The configuration of the session with this key is complete.
		/// </summary>
		void ConfigComplete(string sessionKey);

		/// <summary>
		/// The recording is complete.
		/// </summary>
		void RecordingComplete();
	}
}
