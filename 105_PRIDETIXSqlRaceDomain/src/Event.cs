using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PRIDETIX.SqlRace.Domain
{
	/// <summary>
	/// Represents a SqlRace event
	/// </summary>
	public class Event : EntityBase, IDisposable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Event"/> class.
		/// </summary>
		/// <param name="eventDefinitionKey">The event definition key.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <param name="timeStamp">The time stamp.</param>
		/// <param name="rawData">The raw data.</param>
		public Event(int eventDefinitionKey, string groupName, long timeStamp, IEnumerable<double> rawData)
			: this(eventDefinitionKey, groupName, timeStamp, rawData, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Event"/> class.
		/// </summary>
		/// <param name="eventDefinitionKey">The event definition key.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <param name="timeStamp">The time stamp.</param>
		/// <param name="rawData">The raw data.</param>
		/// <param name="statusText">The status text.</param>
		public Event(int eventDefinitionKey, string groupName, long timeStamp, IEnumerable<double> rawData, string statusText)
			: this(eventDefinitionKey, groupName, timeStamp, rawData, false, statusText)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Event"/> class.
		/// Event must be added with an session admin instance to be editable.
		/// All events created inside a converter funtion inside a view model for 
		/// example must never be editable.
		/// </summary>
		/// <param name="eventDefinitionKey">The event definition key.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <param name="timeStamp">The time stamp.</param>
		/// <param name="rawData">The raw data.</param>
		/// <param name="editable">if set to <c>true</c> [editable].</param>
		/// <param name="statusText">The status text.</param>
		[Obsolete("Support for editable events will be removed in future version.")]
		public Event(int eventDefinitionKey, string groupName, long timeStamp, IEnumerable<double> rawData, bool editable, string statusText)
		{
			this.EventDefinitionKey = eventDefinitionKey;
			this.GroupName = groupName;
			this.TimeStamp = timeStamp;
			this.IsEditable = editable;
			this.StatusText = statusText;

			// An array argument is used as is, so RawData wraps the caller's array and later
			// writes to it show through RawData; other sequences are copied once here.
			var rawDataValues = rawData as double[] ?? rawData.ToArray();

			this.RawData = new ReadOnlyCollection<double>(rawDataValues);
			// Converted data starts as a separate copy of the raw values, so SetConvertedData
			// never alters RawData.
			this.convertedData = new double[rawDataValues.Length];
			for (int i = 0; i < rawDataValues.Length; ++i)
			{
				this.convertedData[i] = rawDataValues[i];
			}
		
			// Key is the definition key followed directly by the group name, with no separator, so
			// key 1 with group "23" and key 12 with group "3" both give "123".
			this.Key = eventDefinitionKey.ToString(CultureInfo.InvariantCulture) + groupName;
			// The unique key is computed once from the constructor arguments; disposing later
			// clears RawData but leaves this Guid unchanged.
			this.UniqueEventKey = ComputeUniqueEventKey(
				timeStamp,
				statusText,
				eventDefinitionKey,
				groupName,
				editable,
				this.RawData);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Event"/> class.
		/// </summary>
		/// <param name="eventDefinitionKey">The event definition key.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <param name="timeStamp">The time stamp.</param>
		/// <param name="rawData">The raw data.</param>
		/// <param name="editable">if set to <c>true</c> [editable].</param>
		[Obsolete("Support for editable events will be removed in future version.")]
		public Event(int eventDefinitionKey, string groupName, long timeStamp, IEnumerable<double> rawData, bool editable)
			: this(eventDefinitionKey, groupName, timeStamp, rawData, editable, string.Empty)
		{
		}

		/// <summary>
		/// Gets the converted data list
		/// </summary>
		public IList<double> ConvertedData
		{
			// Returns the backing array itself, so writes through this list change
			// GetConvertedData results; the array's length cannot change.
			get { return this.convertedData; }
		}

		/// <summary>
		/// Gets the Event Definition key
		/// </summary>
		public int EventDefinitionKey { get; private set; }

		/// <summary>
		/// Gets the Event's group name
		/// </summary>
		public string GroupName { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance is editable.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is editable; otherwise, <c>false</c>.
		/// </value>
		[Obsolete("Support for editable events will be removed in future version.")]
		public bool IsEditable { get; private set; }

		/// <summary>
		/// Store the key of the event, based on the event definition key and group name
		/// The group name does not affect comparing action between events
		/// </summary>
		public string Key { get; private set; }

		/// <summary>
		/// Gets the raw data list
		/// </summary>
		public ReadOnlyCollection<double> RawData { get; private set; }

		/// <summary>
		/// Gets the event's status text
		/// </summary>
		public string StatusText { get; private set; }

		/// <summary>
		/// Gets the time stamp
		/// </summary>
		public long TimeStamp { get; private set; }

		/// <summary>
		/// Gets a guid representing a event key that is generated based
		/// on fields. timestamp, status text, event definition key, group name
		/// and the raw data items. This guid is the same
		/// each time it is generated for an event as the event dataset
		/// should never contain identical events. This will make it unique 
		/// as long as each property is. For example if two events happen at the exact
		/// same timestamp and same group and definition key but with different raw data
		/// items they will get different keys.
		/// </summary>
		public Guid UniqueEventKey { get; private set; }

		#region IDisposable members

		// Dispose method
		public void Dispose()
		{
			this.Dispose(true);
			
			// Prevent finalization for this object
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Gets the converted data.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns></returns>
		public double GetConvertedData(int index)
		{
			return this.convertedData[index];	
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return $"EventDefinitionKey {this.EventDefinitionKey}, TimeStamp {this.TimeStamp}, GroupName {this.GroupName}, StatusText {this.StatusText}, IsEditable {this.IsEditable}, RawData.Count {this.RawData.Count}";
		}

		/// <summary>
		/// The index must be within the raw data count, or the array access throws.
		/// </summary>
		internal void SetConvertedData(int index, double data)
		{
			this.convertedData[index] = data;
		}

		/// <summary>
		/// The fields are written back to back with no lengths or separators, so moving text
		/// between the status text and the group name (for example "ab" and "c" against "a" and
		/// "bc") gives the same bytes and the same key. A null status text or group name makes
		/// Encoding.GetBytes throw.
		/// </summary>
		private static Guid ComputeUniqueEventKey(
			long timeStamp,
			string statusText,
			int eventDefinitionKey,
			string groupName,
			bool isEditable,
			IList<double> rawDataValues)
		{
			byte[] timeStampBytes = BitConverter.GetBytes(timeStamp);
			byte[] statusTextBytes = Encoding.UTF8.GetBytes(statusText);
			byte[] definitionKeyBytes = BitConverter.GetBytes(eventDefinitionKey);
			byte[] groupNameBytes = Encoding.UTF8.GetBytes(groupName);
			byte[] editableBytes = BitConverter.GetBytes(isEditable);

			using (MemoryStream memStream = new MemoryStream())
			{
				// first write the fields at the start
				memStream.Write(timeStampBytes, 0, timeStampBytes.Length);
				memStream.Write(statusTextBytes, 0, statusTextBytes.Length);
				memStream.Write(definitionKeyBytes, 0, definitionKeyBytes.Length);
				memStream.Write(groupNameBytes, 0, groupNameBytes.Length);
				memStream.Write(editableBytes, 0, editableBytes.Length);

				// write all the raw data values
				for (int index = 0; index < rawDataValues.Count; index++)
				{
					// Doubles are hashed by their bit pattern, so 0.0 and -0.0 give different keys
					// and NaN values with different bits do too.
					byte[] rawDataBytes = BitConverter.GetBytes(rawDataValues[index]);
					memStream.Write(rawDataBytes, 0, rawDataBytes.Length);
				}

				// seek to the start
				memStream.Position = 0;

				// compute the hash
				return new Guid(MD5.Create().ComputeHash(memStream));
			}
		}

		/// <summary>
		/// The disposed flag makes a second Dispose do nothing. Only the managed path clears the
		/// collections, because there is no finalizer.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check if the object is already disposed
			if (this.disposed)
			{
				return;
			}

			this.disposed = true;

			if (disposing)
			{
				// Clear large collections belonging to event so it can be garbage collected before 
				// event is disposed. This is used only when clearing down events from memory to improve GC performance.
				RawData = new ReadOnlyCollection<double>(new List<double>());
				// After disposal ConvertedData and RawData are empty, so any index now throws.
				convertedData = new double[0];
			}
		}

		/// <summary>
		/// Size in bytes: 17 fixed bytes plus the group name length, then 4 plus the status text
		/// length, then 4 plus 8 per raw value. For example, group "ab", status "x" and 3 values
		/// give 17+2+4+1+4+24 = 52. Lengths are counted in chars, so this only matches the written
		/// bytes when the text is single-byte.
		/// </summary>
		internal int GetSerializedSize()
		{
			return
				17 + this.GroupName.Length +
				4 + this.StatusText.Length +
				4 + this.RawData.Count * 8;
		}

		#region private fields

		private double[] convertedData;
		private bool disposed;

		#endregion
	}
}
