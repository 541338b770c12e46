namespace PRIDETIX.SqlRace.Domain.Collections;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Forwards every member to the implementation set through LapCollectionImplementation; until that
/// setter has been called, every member will throw a null reference.
/// </summary>
internal class LapCollectionProxy : ILapCollection
{
    /// <summary>
    /// Can be replaced at any time, and event handlers already attached stay on the old instance.
    /// </summary>
    private LapCollection lapCollectionImplementation;

    /// <summary>
    /// Occurs when a new item is added to one of the collections.
    /// </summary>
    public event EventHandler<ItemEventArgs> ItemAdded
    {
        add => this.lapCollectionImplementation.ItemAdded += value;

        remove => this.lapCollectionImplementation.ItemAdded -= value;
    }

    /// <summary>
    /// Occurs when a new Lap has completed in the session.
    /// </summary>
    public event EventHandler<LapEventArgs> LapCompleted
    {
        // The lap events are explicit members of ILapCollectionInternal, so they are reached
        // through the cast property rather than the class itself.
        add => this.LapCollectionInternal.LapCompleted += value;

        remove => this.LapCollectionInternal.LapCompleted -= value;
    }

    /// <summary>
    /// Occurs when a new Lap has been triggered in the session.
    /// </summary>
    public event EventHandler<LapEventArgs> LapStarted
    {
        add => this.LapCollectionInternal.LapStarted += value;

        remove => this.LapCollectionInternal.LapStarted -= value;
    }

    /// <summary>
    /// Occurs when a lap trigger has suggested a new fastest lap; note, that a lap may also 
    /// have been discarded due to the lap collection discarding laps that are within laps; 
    /// or added in-between other laps. Therefore, this event indicates the latest potential 
    /// fastest lap, not necessarily the complete history of fastest laps.
    /// </summary>
    public event EventHandler<LapEventArgs> NewFastestLap
    {
        add => this.LapCollectionInternal.NewFastestLap += value;

        remove => this.LapCollectionInternal.NewFastestLap -= value;
    }

    /// <summary>
    /// Gets the lap at the given <see cref="SqlRace.Domain.Collections.Lap.SessionLapIndex"/>
    /// </summary>
    /// <param name="index">The session lap index i.e. 1</param>
    public Lap this[int index]
    {
        // Both accessors pass the index straight through to the implementation's indexer.
        get => this.lapCollectionImplementation[index];
        set => this.lapCollectionImplementation[index] = value;
    }

    /// <summary>
    /// Gets the constants in the collection.
    /// </summary>
    public SessionDataItemsCollection<LapConstant> Constants => this.lapCollectionImplementation.Constants;

    /// <summary>
    /// Gets the number of laps in this collection.
    /// </summary>
    public int Count => this.lapCollectionImplementation.Count;

    /// <summary>
    /// Gets or sets the number of milliseconds between duplicate laps detected in the collection. 
    /// If duplicates are detected from multiple lap triggers (i.e. within the debounce period), 
    /// a filter is used to determine which lap to discard. 
    /// </summary>
    public long DebouncePeriod
    {
        get => this.lapCollectionImplementation.DebouncePeriod;
        set => this.lapCollectionImplementation.DebouncePeriod = value;
    }

    /// <summary>
    /// Gets the fastest lap within the lap collection.
    /// </summary>
    public Lap FastestLap => this.lapCollectionImplementation.FastestLap;

    /// <summary>
    /// Gets a value that indicates whether the <see cref="ILapCollection"/> is read only, and thereby prevents
    /// lap elements being added or removed.
    /// </summary>
    public bool IsReadOnly => this.LapCollectionInternal.IsReadOnly;

    /// <summary>
    /// Sets the implementation of the Lap Collection.
    /// <para />
    /// This is for internal use only.
    /// </summary>
    public LapCollection LapCollectionImplementation
    {
        // There is no getter, so callers can swap the implementation but never read it back.
        set => this.lapCollectionImplementation = value;
    }

    /// <summary>
    /// Exposes the explicitly implemented internal members without a cast at each call site.
    /// </summary>
    private ILapCollectionInternal LapCollectionInternal => this.lapCollectionImplementation;

    /// <summary>
    /// Gets the data items on this lap.
    /// </summary>
    public SessionDataItemsCollection<LapDataItem> LapItems => this.lapCollectionImplementation.LapItems;

    /// <summary>
    /// Gets the maps collection.
    /// </summary>
    public MapCollection<LapMapBase> Maps => this.lapCollectionImplementation.Maps;

    /// <summary>
    /// Adds an element to the collection.
    /// </summary>
    /// <param name="item">The element to add.</param>
    public void Add(Lap item)
    {
        // Goes through the collection's insert path, which applies the debounce, merge and
        // duplicate rules, so the added lap may be merged or dropped.
        this.lapCollectionImplementation.Add(item);
    }

    /// <summary>
    /// Clears the collection.
    /// </summary>
    public void Clear()
    {
        this.lapCollectionImplementation.Clear();
    }

    /// <summary>
    /// Checks if an element is in the collection.
    /// </summary>
    /// <param name="item">The element.</param>
    /// <returns>True if found or false if not.</returns>
    public bool Contains(Lap item)
    {
        return this.lapCollectionImplementation.Contains(item);
    }

    /// <summary>
    /// Copies the elements in the collection to a given array.
    /// </summary>
    /// <param name="array">The array.</param>
    /// <param name="arrayIndex">The index of the start of the copy.</param>
    public void CopyTo(Lap[] array, int arrayIndex)
    {
        this.lapCollectionImplementation.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Removes an element from the collection.
    /// </summary>
    /// <param name="item">The element to remove.</param>
    /// <returns>True if the removal was successful.</returns>
    public bool Remove(Lap item)
    {
        return this.lapCollectionImplementation.Remove(item);
    }
    
    IEnumerator IEnumerable.GetEnumerator()
    {
        return ((IEnumerable) this.lapCollectionImplementation).GetEnumerator();
    }
    /// <summary>
    /// Gets the generic enumerator for this collection.
    /// </summary>
    /// <returns>An enumerator.</returns>
    public IEnumerator<Lap> GetEnumerator()
    {
        return this.lapCollectionImplementation.GetEnumerator();
    }

    /// <summary>
    /// Updates the existing Lap. This will call the update functionality of the underlying store.
    /// </summary>
    /// <param name="lap"></param>
    public void Update(Lap lap)
    {
        this.lapCollectionImplementation.Update(lap);
    }

    /// <summary>
    /// Sets the laps data constants for the lap collection.
    /// <para/>
    /// This is for internal use only.
    /// </summary>
    /// <param name="constants">The constants to set.</param>
    public void SetConstants(IList<LapConstant> constants)
    {
        this.LapCollectionInternal.SetConstants(constants);
    }
    
    /// <summary>
    /// Sets the laps data items for the lap collection.
    /// <para/>
    /// This is for internal use only.
    /// </summary>
    /// <param name="items">The items to set.</param>
    public void SetItems(ICollection<LapDataItem> items)
    {
        this.LapCollectionInternal.SetItems(items);
    }

    /// <summary>
    /// Sets the maps for the collection. This will typically be used by the session remoting functionality.
    /// <para/>
    /// This method is internal and should not be used by the end user.
    /// </summary>
    /// <param name="maps">The maps to set.</param>
    public void SetMaps(ICollection<LapMapBase> maps)
    {
        this.LapCollectionInternal.SetMaps(maps);
    }
    /// <summary>
    /// Update the last lap in the collection to completed on session history publish.
    /// </summary>
    /// <param name="sessionEndTime">The session end time, to validate.</param>
    public void UpdateLastLapEndTime(long sessionEndTime)
    {
        this.LapCollectionInternal.UpdateLastLapEndTime(sessionEndTime);
    }

    /// <summary>
    /// Gets the index of a given element in the collection.
    /// </summary>
    /// <param name="item">The element.</param>
    /// <returns>The index or -1 if it couldn't be found.</returns>
    public int IndexOf(Lap item)
    {
        return this.lapCollectionImplementation.IndexOf(item);
    }

    /// <summary>
    /// Inserts an element at the given position.
    /// </summary>
    /// <param name="index">The location to insert at.</param>
    /// <param name="item">The element.</param>
    public void Insert(int index, Lap item)
    {
        this.lapCollectionImplementation.Insert(index, item);
    }

    /// <summary>
    /// Removes an element at the given index.
    /// </summary>
    /// <param name="index">The index.</param>
    public void RemoveAt(int index)
    {
        this.lapCollectionImplementation.RemoveAt(index);
    }

    /// <summary>
    /// Add a collection of elements to the collection.
    /// </summary>
    /// <param name="elements"></param>
    public void Add(IEnumerable<Lap> elements)
    {
        // Uses the batch override, which skips events and persists the laps it keeps in one call.
        this.lapCollectionImplementation.Add(elements);
    }

    /// <summary>
    /// Updates a given element in the collection.
    /// </summary>
    /// <param name="item">The element to update with.</param>
    /// <param name="func">The predicate to check.</param>
    /// <returns>True if an element found.</returns>
    public bool Overwrite(Lap item, Predicate<Lap> func)
    {
        return this.lapCollectionImplementation.Overwrite(item, func);
    }

    /// <summary>
    /// Adds a lap to the lap collection, but does not save it to the store.
    /// </summary>
    /// <param name="item"></param>
    public void AddNoRepository(Lap item)
    {
        // Skips the repository write; a lap starting at or before the last stored lap is not added
        // and only raises a completed event.
        this.LapCollectionInternal.AddNoRepository(item);
    }

    public void RemoveNoRepository(Lap item)
    {
        // Removes the lap without a repository call but still adjusts the previous lap's end time.
        this.LapCollectionInternal.RemoveNoRepository(item);
    }

    /// <summary>
    /// Removes all instances of the elements in the collection that match the given predicate function.
    /// </summary>
    /// <param name="func"></param>
    /// <returns></returns>
    public bool RemoveAll(Predicate<Lap> func)
    {
        return lapCollectionImplementation.RemoveAll(func);
    }
}
