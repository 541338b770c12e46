using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
	public class EventDefinition
	{
		private readonly Func<string, string> decryptionFunc;
		private string groupName;
		private string description;

		/// <summary>
		/// Constructor used by server for events without conversion names
		/// </summary>
		/// <param name="eventDefinitionId"></param>
		/// <param name="description"></param>
		/// <param name="priority"></param>
		internal EventDefinition(int eventDefinitionId, string description, EventPriorityType priority)
		{
			// This constructor applies no decryption: Description returns the stored text
			// unchanged.
			this.decryptionFunc = description => description;
			this.EventDefinitionId = eventDefinitionId;
			this.Description = description;
			this.Priority = priority;
			this.ConversionFunctionNames = new List<string>();
			// Without a group the key is the definition id alone; assigning GroupName later
			// rebuilds it.
			this.Key = this.EventDefinitionId.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Constructor used by server for events with conversion names
		/// </summary>
		/// <param name="decryptionFunc"></param>
		/// <param name="eventDefinitionId"></param>
		/// <param name="description"></param>
		/// <param name="priority"></param>
		internal EventDefinition(Func<string, string> decryptionFunc, int eventDefinitionId, string description, EventPriorityType priority)
		{
			this.decryptionFunc = decryptionFunc;
			this.EventDefinitionId = eventDefinitionId;
			this.Description = description;
			this.Priority = priority;
			this.ConversionFunctionNames = new List<string>();
			this.Key = this.EventDefinitionId.ToString(CultureInfo.InvariantCulture);
		}

		public EventDefinition(int eventDefinitionId, string description, EventPriorityType priority, IList<string> conversionFunctionNames, string groupName)
		{
			// An empty description is rejected here; the internal constructors accept any
			// description.
			if (String.IsNullOrEmpty(description)) 
				throw new ArgumentNullException("description");
			if (conversionFunctionNames != null)
			{
				// A null list is allowed and becomes an empty list, but empty entries are
				// rejected.
				if (conversionFunctionNames.Any(string.IsNullOrEmpty))
					throw new ArgumentNullException("conversionFunctionNames", "values cannot be empty");
			}

			this.decryptionFunc = description => description;
			this.EventDefinitionId = eventDefinitionId;
			this.Description = description;
			this.Priority = priority;
			this.ConversionFunctionNames = conversionFunctionNames ?? new List<string>();
			this.GroupName = groupName;
			this.Key = this.EventDefinitionId.ToString(CultureInfo.InvariantCulture) + this.GroupName;
		}

		public int EventDefinitionId { get; private set; }

		/// <summary>
		/// The database row of the definition and the session it was stored for.
		/// </summary>
		internal int Id { get; set; }

		internal int SessionId { get; set; }

		/// <summary>
		/// This String represents the human readable Description name of the event.
		/// </summary>
		public String Description
		{
			// The decryption function runs on every read; GetDescription returns the stored text
			// without it.
			get { return this.decryptionFunc(this.description); }
			private set { this.description = value; }
		}

		/// <summary>
		/// Gets the priority of the event definition
		/// </summary>
		public EventPriorityType Priority { get; private set; }

		/// <summary>
		/// 0 or more value conversion functions
		/// </summary>
		public IList<string> ConversionFunctionNames { get; internal set; }

		public string GroupName
		{
			get { return this.groupName; }
			internal set
			{
				this.groupName = value;
				// Keeps Key in step with the group name; setting Key directly can break that
				// match.
				this.Key = this.EventDefinitionId.ToString(CultureInfo.InvariantCulture) + value;
			}
		}

		/// <summary>
		/// Store the key of the event, based on the event definition id and group name
		/// If the event is not a group event the key will be based on event definition id alone
		/// </summary>
		public string Key { get; internal set; }

		public override string ToString()
		{
			return $"EventDefinitionId: {this.EventDefinitionId}, Description: {this.Description}, Priority: {this.Priority}, GroupName: {this.GroupName}";
		}

		internal String GetDescription()
		{
			return this.description;
		}

		/// <summary>
		/// Getter function for the key property
		/// </summary>
		/// <returns></returns>
		internal string GetKey()
		{
			return this.Key;
		}

		internal EventDefinition CreateCopy()
		{
			// The copy gets the decrypted description and the identity decryption function, and it
			// shares the same conversion name list. It also goes through the public constructor's
			// checks, so an empty description throws here.
			return new EventDefinition(
				this.EventDefinitionId,
				this.Description,
				this.Priority,
				this.ConversionFunctionNames,
				this.GroupName);
		}
	}
}
