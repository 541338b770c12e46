/*
 * Wraps a session's metadata dictionary and exposes known entries by name, returning null for any
 * key that is absent.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	internal sealed class SessionStatusMessage
	{
		private readonly IDictionary<string, string> metadata;

		public SessionStatusMessage(IDictionary<string, string> metadata)
		{
			if (metadata == null)
			{
				throw new ArgumentNullException(nameof(metadata));
			}

			// The dictionary is kept by reference, not copied, so later changes by the caller show
			// through every accessor.
			this.metadata = metadata;
		}

		/// <summary>
		/// Each read creates a new read-only wrapper over the same live dictionary; it is a view,
		/// not a snapshot.
		/// </summary>
		public IReadOnlyDictionary<string, string> Metadata => new ReadOnlyDictionary<string, string>(this.metadata);

		public string GetIfPresent(string metadataKey)
		{
			string value;
			if (this.metadata.TryGetValue(metadataKey, out value))
			{
				return value;
			}
			return null;
		}

		public string ConnectionString => this.GetIfPresent(SessionMetadataKeys.ConnectionString);

		public string EndTime => this.GetIfPresent(SessionMetadataKeys.EndTime);

		public string Identifier => this.GetIfPresent(SessionMetadataKeys.Identifier);

		/// <summary>
		/// Looks up the "SessionKey" entry, whose text differs from the property's name.
		/// </summary>
		public string Key => this.GetIfPresent(SessionMetadataKeys.Key);

		public string LapCount => this.GetIfPresent(SessionMetadataKeys.LapCount);

		public string StartTime => this.GetIfPresent(SessionMetadataKeys.StartTime);

		public string TimeOfRecording => this.GetIfPresent(SessionMetadataKeys.TimeOfRecording);

		public override string ToString()
		{
			return $"SessionStatusMessage(ConnectionString: {this.ConnectionString}, EndTime: {this.EndTime}, Identifier: {this.Identifier}, Key: {this.Key}, LapCount: {this.LapCount}, StartTime: {this.StartTime}, TimeOfRecording: {this.TimeOfRecording})";
		}
	}
}
