/*
 * Keeps event view models in a dictionary keyed by each EventDataViewModel's ToString text, so an
 * event whose text is already stored is not added again. Add and AddItems build an
 * EventDataViewModel from each session event, wrap it through the factory and store it. Add also
 * records the new item in a live-mode list, which GetRecentlyAddedItems drains. Reads apply the
 * supplied filter and sort by TimeInNS. Font and colouring updates change the factory for later
 * items and push the value to stored items on a background task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenteRix.Api.Data.Events;
using ZenteRix.Plugins.EventDisplay.Interfaces;
using ZenteRix.Plugins.EventDisplay.ViewModel;

namespace ZenteRix.Plugins.EventDisplay.Models
{
    class EventDataItemCache : IEventDataItemCache
    {
        /// <summary>
        /// Single lock shared by the cache operations that touch the dictionary or the live-mode
        /// list.
        /// </summary>
        private readonly object cacheLock;
        private readonly EventDisplayParameterColumnController columnController;
        /// <summary>
        /// Holds items added one at a time by Add since the last drain; AddItems, Clear,
        /// GetRecentlyAddedItems and GetSortedItemsAndItemToSelect all empty it.
        /// </summary>
        private readonly List<IEventDataItemViewModel> itemsAddedInLiveMode;
        /// <summary>
        /// Two events that produce the same ToString text count as duplicates, and only the first
        /// one is kept.
        /// </summary>
        private readonly Dictionary<string, IEventDataItemViewModel> eventDataItemDictionary;
        /// <summary>
        /// The predicate is applied when items are read out, not when they are stored, so
        /// filtered-out items stay cached.
        /// </summary>
        private readonly Func<IEventDataItemViewModel, bool> filterFunc;
        private readonly EventDataItemViewModelFactory eventDataItemViewModelFactory;
        
        public EventDataItemCache(EventDisplayParameterColumnController columnController, 
                    Func<IEventDataItemViewModel, 
                    bool> filterFunc, 
                    string fontFamily, 
                    int fontSize,
                    bool priorityBasedColouringLow, 
                    bool priorityBasedColouringMedium, 
                    bool priorityBasedColouringHigh)
        {
            this.columnController = columnController;
            this.filterFunc = filterFunc;
            // The factory carries the font and colouring settings given to each item it creates;
            // the Update methods change them later.
            this.eventDataItemViewModelFactory =
                new EventDataItemViewModelFactory(fontFamily, fontSize, priorityBasedColouringLow,
                    priorityBasedColouringMedium, priorityBasedColouringHigh);
            cacheLock = new object();
            eventDataItemDictionary = new Dictionary<string, IEventDataItemViewModel>();
            itemsAddedInLiveMode = new List<IEventDataItemViewModel>();
        }

        public int Count => GetItemsCount();
        
        /// <summary>
        /// The task yields the new item view model, or null when an item with the same key is
        /// already stored.
        /// </summary>
        public Task<IEventDataItemViewModel> Add(SessionEventItem sessionEventItem)
        {
            IEventDataItemViewModel eventDataItem = null;
            return Task.Run(() =>
            {
                lock (cacheLock)
                {
                    var eventData = new EventDataViewModel(columnController, sessionEventItem);
                    eventData.InitializeParameterColumnData();

                    if (eventDataItemDictionary.ContainsKey(eventData.ToString()) == false)
                    {
                        eventDataItem = eventDataItemViewModelFactory.CreateEventDataItemViewModel(eventData);
                        eventDataItemDictionary.Add(eventData.ToString(), eventDataItem);
                        // Only this single-item path records the item for GetRecentlyAddedItems.
                        itemsAddedInLiveMode.Add(eventDataItem);
                    }
                    return eventDataItem;
                }
            });
        }

        /// <summary>
        /// Bulk load that returns every cached item, not just the new ones, unfiltered and in
        /// dictionary order.
        /// </summary>
        public Task<List<IEventDataItemViewModel>> AddItems(List<SessionEventItem> sessionEventItems)
        {
            return Task.Run(() =>
            {
                lock (cacheLock)
                {
                    itemsAddedInLiveMode.Clear();
                    // Where runs per element as the loop advances, so a second event in the same
                    // batch whose key was just added is skipped instead of making Dictionary.Add
                    // throw.
                    foreach (var eventsDataItem in sessionEventItems
						.Select(x => new EventDataViewModel(columnController, x))
						.ToList()
                        .Where(eventsDataItem => eventDataItemDictionary.ContainsKey(eventsDataItem.ToString()) == false))
                    {
                        // Column data is initialised only for events that pass the key check.
                        eventsDataItem.InitializeParameterColumnData();
                        var eventDataItem = eventDataItemViewModelFactory.CreateEventDataItemViewModel(eventsDataItem);
                        eventDataItemDictionary.Add(eventsDataItem.ToString(), eventDataItem);
                    }
                    return eventDataItemDictionary.Values.ToList();
                }
            });
        }
        
        public void Clear()
        {
            lock (cacheLock)
            {
                itemsAddedInLiveMode.Clear();
                eventDataItemDictionary.Clear();
            }
        }

        /// <summary>
        /// Returns the items Add stored since the last drain that pass the filter, oldest TimeInNS
        /// first, and empties the list; a second call with no Add in between returns an empty list.
        /// </summary>
        public List<IEventDataItemViewModel> GetRecentlyAddedItems()
        {
            lock (cacheLock)
            {
                var items = new List<IEventDataItemViewModel>(itemsAddedInLiveMode);
                itemsAddedInLiveMode.Clear();
                return items.Where(x => filterFunc.Invoke(x))
                    .OrderBy(x => x.EventData.TimeInNS)
                    .ToList();
            }
        }

        /// <summary>
        /// ItemToSelect is always null and IndexOfItemToSelect always 0 in the returned value.
        /// </summary>
        public CacheReturnValues GetSortedItemsAndItemToSelect()
        {
            List<IEventDataItemViewModel> items;
            var indexOfItemToSelect = 0;
            lock (cacheLock)
            {
                // After this, items stored before the call are no longer reported by
                // GetRecentlyAddedItems.
                itemsAddedInLiveMode.Clear();
                items = eventDataItemDictionary.Values.Where(x => filterFunc.Invoke(x))
                    .OrderBy(x => x.EventData.TimeInNS)
                    .ToList();
                if (items.Count == 0)
                {
                    return new CacheReturnValues(new List<IEventDataItemViewModel>(), null, indexOfItemToSelect);
                }
            }

            return new CacheReturnValues(items, null, indexOfItemToSelect);
        }


        /// <summary>
        /// The task is started but not returned, so callers cannot await it; only stored items
        /// whose priority equals the given one get the matching flag.
        /// </summary>
        public void UpdateBackgroundColor(EventPriority eventPriority, bool value)
        {
            Task.Run(() =>
            {
                eventDataItemViewModelFactory.UpdatePriorityBaseColouring(eventPriority, value);
                var itemList = eventDataItemDictionary.Values;
                lock (cacheLock)
                {
                    // For example, with Medium and true, each Medium item gets
                    // BackgroundColourMedium set to true and High and Low items are untouched; a
                    // priority other than these three changes no item.
                    itemList.ToList().ForEach(x =>
                    {
                        if (eventPriority == x.EventData.Priority && eventPriority == EventPriority.High)
                        {
                            x.BackgroundColourHigh = value;
                            return;
                        }

                        if (eventPriority == x.EventData.Priority && eventPriority == EventPriority.Medium)
                        {
                            x.BackgroundColourMedium = value;
                            return;
                        }

                        if (eventPriority == x.EventData.Priority && eventPriority == EventPriority.Low)
                        {
                            x.BackgroundColourLow = value;
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Items created later take the family from the factory, and stored items are updated in
        /// place on a background task.
        /// </summary>
        public void UpdateFontFamily(string textFontFamily)
        {
            Task.Run(() =>
            {
                eventDataItemViewModelFactory.FontFamily = textFontFamily;
                var itemList = eventDataItemDictionary.Values;
                lock (cacheLock)
                {
                    itemList.ToList().ForEach(x => { x.FontFamily = textFontFamily; });
                }
            });

        }

        /// <summary>
        /// Same pattern as UpdateFontFamily, for the font size.
        /// </summary>
        public void UpdateFontSize(int textFontSize)
        {
            Task.Run(() =>
            {
                eventDataItemViewModelFactory.FontSize = textFontSize;
                var itemList = eventDataItemDictionary.Values;
                lock (cacheLock)
                {
                    itemList.ToList().ForEach(x => { x.FontSize = textFontSize; });
                }
            });
        }

        private int GetItemsCount()
        {
            lock (cacheLock)
            {
                return eventDataItemDictionary.Values.Count;
            }
        }
    }

    /// <summary>
    /// Result of GetSortedItemsAndItemToSelect: the filtered, sorted list plus a selection item and
    /// its index.
    /// </summary>
    public class CacheReturnValues
    {
        public CacheReturnValues(
            List<IEventDataItemViewModel> eventDataItems, 
            IEventDataItemViewModel itemToSelect,
            int indexOfItemToSelect)
        {
            EventDataItems = eventDataItems;
            ItemToSelect = itemToSelect;
            IndexOfItemToSelect = indexOfItemToSelect;
        }

        public int IndexOfItemToSelect { get; }
        public IEventDataItemViewModel ItemToSelect { get;  }
        public List<IEventDataItemViewModel> EventDataItems { get;  }
    }
}
