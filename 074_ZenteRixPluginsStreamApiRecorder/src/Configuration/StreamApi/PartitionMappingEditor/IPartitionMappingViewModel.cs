using ZenteRix.Api;
using MA.Streaming.Abstraction;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.PartitionMappingEditor
{
	/// <summary>
	/// Defines a view model providing for mapping partitions to sessions
	/// </summary>
	internal interface IPartitionMappingViewModel
	{
		/// <summary>
		/// Raised when an item in the partition mapping list view is selected
		/// </summary>
		event EventHandler<PartitionMappingDto> PartitionMappingSelectionChanged;

		/// <summary>
		/// Raised when an item in the partition mapping list is deleted
		/// </summary>
		event EventHandler<PartitionMappingDto> PartitionMappingSelectionDeleted;

		/// <summary>
		/// Command to add a partition to the collection
		/// </summary>
		ICommand AddPartitionMappingCommand { get; set; }

		/// <summary>
		/// Command to remove a partition in the collection
		/// </summary>
		ICommand RemovePartitionMappingCommand { get; set; }

		/// <summary>
		/// Gets the list of partition mappings
		/// </summary>
		DeferredNotificationObservableCollection<PartitionMappingDto> PartitionMappings { get; }

		/// <summary>
		/// Updates the partition mapping view model with a new partition mapping list
		/// </summary>
		void UpdatePartitionMappings(IReadOnlyList<PartitionMapping> newPartitionMappings);

		/// <summary>
		/// Tries to get the partition mapping
		/// </summary>
		IReadOnlyList<PartitionMapping> GetPartitionMappings();
	}
}
