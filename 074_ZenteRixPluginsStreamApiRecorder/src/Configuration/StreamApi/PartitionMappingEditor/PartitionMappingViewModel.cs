/*
 * Holds editable partition mapping rows as mutable DTOs for a grid and converts between them and
 * the streaming library's PartitionMapping type. UpdatePartitionMappings swaps in rows built from
 * PartitionMapping objects, and GetPartitionMappings builds fresh PartitionMapping objects from
 * the current rows. The add and remove commands change the row collection and raise the selection
 * events, so an owner can re-read the mappings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MA.Streaming.Abstraction;
using ZenteRix.Api;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.PartitionMappingEditor
{
    internal class PartitionMappingViewModel : ViewModelBase, IPartitionMappingViewModel
    {
        private PartitionMappingDto selectedPartitionMapping;

        public PartitionMappingViewModel()
        {
            this.AddPartitionMappingCommand = new DelegateCommand(this.HandleAddingPartitionMapping);
            this.RemovePartitionMappingCommand = new DelegateCommand(this.HandleRemovingPartitionMapping);

            this.PartitionMappings = new DeferredNotificationObservableCollection<PartitionMappingDto>();
        }

        public ICommand AddPartitionMappingCommand { get; set; }

        public ICommand RemovePartitionMappingCommand { get; set; }

        public PartitionMappingDto SelectedPartitionMapping
        {
            get => this.selectedPartitionMapping;
            set
            {
                // When SetProperty reports no change, the method returns early and the selection
                // event is not raised.
                if (!SetProperty(ref this.selectedPartitionMapping, value, nameof(SelectedPartitionMapping)))
                {
                    return;
                }
                this.NotifyPropertyChanged(nameof(SelectedPartitionMapping));
                // The event carries the newly selected row, which is null if the selection was set
                // to null.
                this.PartitionMappingSelectionChanged?.Invoke(this, this.SelectedPartitionMapping);
            }
        }

        public DeferredNotificationObservableCollection<PartitionMappingDto> PartitionMappings { get; private set; }

        public event EventHandler<PartitionMappingDto> PartitionMappingSelectionChanged;
        public event EventHandler<PartitionMappingDto> PartitionMappingSelectionDeleted;

        public IReadOnlyList<PartitionMapping> GetPartitionMappings()
        {
            // ToList makes a snapshot, so later edits to the rows do not change the returned list.
            return this.PartitionMappings.Select(x =>
                new PartitionMapping(
                    x.StreamName,
                    x.Partition)).ToList();
        }

        /// <summary>
        /// Replaces the collection object rather than its contents, and raises the property change
        /// so a bound grid reads the new rows.
        /// </summary>
        public void UpdatePartitionMappings(IReadOnlyList<PartitionMapping> newPartitionMappings)
        {
            this.PartitionMappings = new DeferredNotificationObservableCollection<PartitionMappingDto>(
                newPartitionMappings.Select(x => new PartitionMappingDto
                {
                    Partition = x.Partition,
                    StreamName = x.Stream
                }));
            this.NotifyPropertyChanged(nameof(PartitionMappings));
        }

        private void HandleAddingPartitionMapping()
        {
            // The new row starts with a null StreamName and Partition 0. It is selected before it
            // is added, so the selection event fires while the row is not yet in the collection,
            // and a handler that reads the mappings at that moment does not see it.
            var newDto = new PartitionMappingDto();
            this.SelectedPartitionMapping = newDto;
            this.PartitionMappings.Add(newDto);
        }

        private void HandleRemovingPartitionMapping()
        {
            this.PartitionMappings.Remove(this.SelectedPartitionMapping);
            // The selection field is not cleared, so the deleted event passes the removed row and
            // SelectedPartitionMapping still refers to it.
            this.PartitionMappingSelectionDeleted?.Invoke(this, this.selectedPartitionMapping);
        }
    }
}
