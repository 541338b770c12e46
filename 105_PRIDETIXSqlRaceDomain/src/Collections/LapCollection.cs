namespace PRIDETIX.SqlRace.Domain.Collections;

using Common;
using Common.Events;
using Domain.Remoting.Server;
using Enumerators;
using Extensions;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Laps;
using PRIDETIX.SqlRace.Domain.Repositories.Maps;
using Repositories.Sessions;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The LapCollection is a collection of laps. 
/// It checks whether a newly added lap starts within the debounce period of 
/// one of the existing laps in the collection (LapCollection). 
/// <para />
/// Should the LapCollection detect such a lap, it discards the new lap; if the new lap 
/// starts before the existing lap, the existing lap takes over its start time, name and number.
/// This is because some data sources may duplicate on and off track triggers.
/// </summary>
/// <remarks>
/// If you add many laps to the LapCollection and you have many Sessions open, the 
/// memory usage maybe significant. Therefore, we recommend you dispose of the session 
/// when you have finished with it.
/// </remarks>
public class LapCollection : PersistableCollection<Lap>, ILapCollection, ILapCollectionInternal
{
    /// <summary>
    /// Cleared when the session is disposed, so any later use of the session through this
    /// collection after disposal will hit a null reference.
    /// </summary>
    [NonSerialized]
    private Session session;

    [NonSerialized]
    private readonly IBinaryItemRepository<LapDataItem> dataItemRepository;

    [NonSerialized]
    private readonly IBinaryItemRepository<LapConstant> constantsRepository;

    [NonSerialized]
    private readonly ILapRepository lapRepository;

    [NonSerialized]
    private readonly IMapRepository<LapMapBase> mapRepository;

    /// <summary>
    /// Created on first insert rather than in the constructor, because it needs the session start
    /// time.
    /// </summary>
    private LapMergeController mergeController;

    internal LapCollection(ILapRepository repository, IBinaryItemRepository<LapDataItem> dataItemRepository, IBinaryItemRepository<LapConstant> constantsRepository, IMapRepository<LapMapBase> mapRepository, IEventAggregator eventAggregator, Session session)
        : this(repository, dataItemRepository, constantsRepository, mapRepository, eventAggregator, session, new List<Lap>())
    {
    }

    /// <summary>
    /// Items are loaded first, then the fastest lap is found from those loaded laps, so subscribers
    /// see a consistent starting state.
    /// </summary>
    internal LapCollection(ILapRepository repository, IBinaryItemRepository<LapDataItem> dataItemRepository, IBinaryItemRepository<LapConstant> constantsRepository, IMapRepository<LapMapBase> mapRepository,
        IEventAggregator eventAggregator, Session session, ICollection<Lap> laps)
        : base(repository, session.SessionContext, eventAggregator)
    {
        this.session = session;
        this.lapRepository = repository;
        this.mapRepository = mapRepository;
        this.dataItemRepository = dataItemRepository;
        this.constantsRepository = constantsRepository;
        this.SetLaps(laps, session);
        this.LapItems = new SessionDataItemsCollection<LapDataItem>(this.dataItemRepository, session.SessionContext, eventAggregator);
        this.Constants = new SessionDataItemsCollection<LapConstant>(this.constantsRepository, session.SessionContext, eventAggregator);
        this.Maps = new MapCollection<LapMapBase>(mapRepository, session, eventAggregator);
        // Only laps with a lap time that count for fastest lap are considered; with no such laps,
        // no fastest-lap event is raised here.
        var fastestLap = Items.Where(lap => lap.LapTime.HasValue && lap.CountForFastestLap).OrderBy(lap => lap.LapTime).FirstOrDefault();
        this.session.OnDisposed += (s, e) =>
        {
            this.session = null;
        };

        // This fires inside the constructor, before any handler can be attached through the
        // interface events, so it mainly sets FastestLap.
        if (fastestLap != null)
        {
            OnNewFastestLap(fastestLap);
        }
    }

    /// <summary>
    /// Laps that are re-calculated before we publish session history should be set with this method instead.
    /// </summary>
    internal void SetLaps(ICollection<Lap> laps, Session session)
    {
        // Laps added through this path skip the debounce, merge and duplicate checks that
        // InsertItem applies.
        this.InitialAddItems(laps);
        this.EnableLapsToGetSessionEndTime(laps);
        // The counter is set to the count passed in, not incremented, so calling this again
        // replaces the earlier value.
        session.SessionEntityCounters?.SessionLaps.SetValue(laps.Count);
    }

    private event EventHandler<LapEventArgs> LapCompletedInternal;

    private event EventHandler<LapEventArgs> LapStartedInternal;

    private event EventHandler<LapEventArgs> NewFastestLapInternal;

    /// <summary>
    /// Occurs when a new Lap has completed in the session.
    /// </summary>
    event EventHandler<LapEventArgs> ILapCollectionInternal.LapCompleted
    {
        add => this.LapCompletedInternal += value;

        remove => this.LapCompletedInternal -= value;
    }

    /// <summary>
    /// Occurs when a new Lap has been triggered in the session.
    /// </summary>
    event EventHandler<LapEventArgs> ILapCollectionInternal.LapStarted
    {
        add => this.LapStartedInternal += value;

        remove => this.LapStartedInternal -= value;
    }

    /// <summary>
    /// Occurs when a lap trigger has suggested a new fastest lap;
    /// note, that a lap may also have been discarded due to the lap collection discarding laps that are within laps;
    /// or added in-between other laps. Therefore, this event indicates the latest potential fastest lap, 
    /// not necessarily the complete history of fastest laps.
    /// </summary>
    event EventHandler<LapEventArgs> ILapCollectionInternal.NewFastestLap
    {
        add => this.NewFastestLapInternal += value;

        remove => this.NewFastestLapInternal -= value;
    }

    /// <summary>
    /// Gets the fastest lap within the lap collection.
    /// </summary>
    public Lap FastestLap { get; private set; }

    /// <summary>
    /// Gets the data items in the lap collection.
    /// </summary>
    public SessionDataItemsCollection<LapDataItem> LapItems { get; private set; }

    /// <summary>
    /// Gets the constants in the lap collection.
    /// </summary>
    public SessionDataItemsCollection<LapConstant> Constants { get; private set; }

    /// <summary>
    /// Gets or sets the number of milliseconds between duplicate laps detected in the collection.
    /// If duplicates are detected from multiple lap triggers (i.e. within the debounce period), 
    /// a filter is used to determine which lap to discard. 
    /// </summary>
    public long DebouncePeriod { get; set; }

    /// <summary>
    /// Gets the maps collection.
    /// </summary>
    public MapCollection<LapMapBase> Maps { get; private set; }

    private void EnableLapsToGetSessionEndTime(IEnumerable<Lap> laps)
    {
        if (laps != null)
        {
            foreach (var lap in laps)
            {
                // The delegate reads the session field when it is called, so it throws once the
                // session has been disposed and the field cleared.
                lap.GetSessionEndTime = () => session.EndTimeInternal;
            }
        }
    }

    public void Update(Lap lap)
    {
        // An Id of zero or less means the lap was never stored, so there is nothing in the
        // repository to update.
        if (lap.Id <= 0)
        {
            throw new ArgumentException("it is invalid to attempt to update a lap if it has not yet been added to the laps collection.");
        }
        // Existence is checked by lap number only, so a lap with a matching number but a different
        // start time still passes.
        if (Items.FirstOrDefault(x => x.Number == lap.Number) == null)
        {
            throw new ArgumentException($"Cannot update lap. Lap {lap.Number} does not exist in the LapCollection");
        }

        this.lapRepository.Update(lap);
        // Raising completed here can also move FastestLap if the updated lap is now quicker.
        this.OnLapCompleted(lap);
        this.PublishAddedEvent(lap);
        PrintLap(this.session.Key, "Lap Updated", lap);
    }
    
    
    /// <summary>
    /// Adds a lap to the laps collection, but does not save it to the store.
    /// </summary>
    /// <param name="item"></param>
    protected override void AddNoRepository(Lap item)
    {
        var collection = Items.ToList();
        // Any existing lap that starts at or after the new one means the new lap is out of order;
        // it is not inserted and only a completed event is raised for it.
        var matchingItemIndex = collection.FindIndex(l => l.StartTime >= item.StartTime);
        if (matchingItemIndex != -1)
        {
            this.OnLapCompleted(item);
            return;
        }

        // Reaching this point means every stored lap starts earlier, so appending keeps start-time
        // order.
        var index = Items.Count;
        item.SessionId = this.SessionContext.SessionId;
        item.SessionKey = this.SessionContext.SessionKey;
        this.InsertItem(index, item, false, true);
    }

    protected override void RemoveNoRepository(Lap item)
    {
        this.RemoveItem(item, false);
    }

    protected override void RemoveItem(int index)
    {
        this.RemoveItem(index, true);
    }

    private void RemoveItem(Lap item, bool updateRepository)
    {
        var lapIndexToRemove = Items.IndexOf(item);

        if (lapIndexToRemove != -1)
        {
            this.RemoveItem(lapIndexToRemove, updateRepository);
        }
    }

    private void RemoveItem(int index, bool updateRepository)
    {
        var item = Items[index];
        // Before removal, the previous lap's end time is stretched to the next lap's start, or to
        // null when this is the last lap, so no gap is left behind.
        this.UpdateEndTimeForPreviousLap(item.StartTime, this.GetStartTimeOfNextLap(item.StartTime), updateRepository, true);

        if (updateRepository)
        {
            base.RemoveItem(index);
        }
        else
        {
            base.RemoveNoRepository(item);
        }
    }

    protected override void InsertItem(int index, Lap newLap)
    {
        if (newLap == null)
        {
            return;
        }

        // Remote sessions do not write to the repository; only local sessions persist inserted
        // laps.
        this.InsertItem(index, newLap, !session.IsRemote, true);
    }

    private void InsertItem(int index, Lap newLap, bool updateRepository, bool raiseEvents)
    {
        if (mergeController == null)
        {
            // merge controller is lazily instantiated as the start time of the session is not known during laps construction
            mergeController = new LapMergeController(session.StartTime);
        }
        // This check runs after the merge controller is created but before any counter or lap
        // field is changed.
        if (newLap.Number < 0)
        {
            throw new ArgumentException("Negative lap number is not allowed.");
        }

        PrintLap(this.session.Key, "New Lap trigger received", newLap);
        // The counter counts triggers received, including ones later discarded as duplicates or
        // debounced.
        session.SessionEntityCounters?.SessionLaps.Increment();
        newLap.SessionId = this.session.Id;
        newLap.SessionKey = this.session.Key;
        newLap.GetSessionEndTime = () => this.session.EndTimeInternal;
        // If two existing laps both lie within the debounce period of the new lap, the one whose
        // start time is closest to the new lap is used.
        var enclosingLap =
            GetMatchingItemWithinDebouncePeriod(newLap);


        if (enclosingLap == null)
        {
            // The duplicate-number check queries the store, so it only runs when the lap will be
            // persisted.
            if (updateRepository && DataAccessFactory.GetInstance<ILapDal>(this.SessionContext).IsDuplicateLap(newLap))
            {
                {
                    PrintLap(this.session.Key, $"Lap '{newLap.Name}' is a considered a duplicate as lap number '{newLap.Number}' already exists.", newLap);
                    return;
                }
            }
        }
        else
        {
            PrintLap(this.session.Key, "Lap is within existing lap - BEFORE", enclosingLap);
            // An earlier trigger wins: the existing lap takes the new start time and identity. A
            // later trigger inside the window is simply dropped.
            if (newLap.StartTime < enclosingLap.StartTime)
            {
                // Passing the new start time as both arguments ends the lap before it exactly
                // where the merged lap now begins.
                UpdateEndTimeForPreviousLap(newLap.StartTime, newLap.StartTime, updateRepository, raiseEvents);
                enclosingLap.StartTime = newLap.StartTime;
                enclosingLap.Name = newLap.Name;
                enclosingLap.Number = newLap.Number;
                enclosingLap.TriggerSource = newLap.TriggerSource;
                enclosingLap.CountForFastestLap = newLap.CountForFastestLap;
                PrintLap(this.session.Key, "Updating matching lap - AFTER", enclosingLap);

                if (updateRepository)
                {
                    this.lapRepository.Update(enclosingLap);
                }
            }

            PrintLap(this.session.Key, "Lap Discarded", newLap);
            return;
        }

        var matchingItem = this.GetNextLapByStartTime(newLap.StartTime);
        var matchingItemFound = false;

        if (matchingItem != null)
        {
            PrintLap(this.session.Key, $"Found Lap which starts after this new lap.", matchingItem);
            // A lap inserted before a later lap is closed immediately at that lap's start.
            newLap.EndTime = matchingItem.StartTime;
            matchingItemFound = true;
        }

        var previousMatchingItem = GetPreviousLapByStartTime(newLap.StartTime);

        if (previousMatchingItem != null)
        {
            UpdateEndTimeForPreviousLap(newLap.StartTime, newLap.StartTime, updateRepository, raiseEvents);

            if (previousMatchingItem.LapTime.HasValue)
            {
                // A previous lap shorter than MinBand is treated as spurious and folded into the
                // new lap, which inherits its start time. For example, with MinBand 5000 and a
                // previous lap of 3000, both become a single lap.
                if (previousMatchingItem.LapTime.Value < mergeController.MinBand)
                {
                    PrintLap(this.session.Key, $"Removing Lap", previousMatchingItem);
                    newLap.StartTime = previousMatchingItem.StartTime;
                    this.RemoveItem(previousMatchingItem, updateRepository);
                }
            }
        }

        if (updateRepository)
        {
            // The index passed in is replaced by the position of the first lap starting later, so
            // order follows start time rather than the caller's index.
            for (var i = 0; i < this.Count; i++)
            {
                if (this.Items[i].StartTime > newLap.StartTime)
                {
                    index = i;
                    break;
                }
            }
            // If no later lap exists, the loop leaves the caller's index unchanged, so it is
            // capped to append at the end.
            if (index > this.Count)
            {
                index = this.Count;
            }
            base.InsertItem(index, newLap); // this calls update to the repository too
        }
        else
        {
            base.AddNoRepository(newLap);
        }

        PrintLap(this.session.Key, "Lap Added", newLap);

        // A non-short-circuit & is used; both sides are plain bools, so the result matches &&.
        if (raiseEvents & matchingItemFound)
        {
            this.OnLapCompleted(newLap);
        }

        if (raiseEvents)
        {
            this.OnLapStarted(newLap);
        }
    }

    private static void PrintLap(SELNEVO.Core.SessionKey sessionKey, string message, Lap lap)
    {
        PRIDETIX.SqlRace.Common.Log.Debug((Guid)sessionKey, $"{message}, Id: {lap.LapId}, {lap}");
    }

    void ILapCollectionInternal.SetItems(ICollection<LapDataItem> items)
    {
        this.LapItems = new SessionDataItemsCollection<LapDataItem>(this.dataItemRepository, session.SessionContext, this.EventAggregator, items);
    }

    void ILapCollectionInternal.SetConstants(IList<LapConstant> constants)
    {
        this.Constants = new SessionDataItemsCollection<LapConstant>(this.constantsRepository, session.SessionContext, this.EventAggregator, constants);
    }

    void ILapCollectionInternal.SetMaps(ICollection<LapMapBase> maps)
    {
        this.Maps = new MapCollection<LapMapBase>(this.mapRepository, session, this.EventAggregator, maps);
    }

    private long? GetStartTimeOfNextLap(long startTime)
    {
        return this.GetNextLapByStartTime(startTime)?.StartTime;
    }

    private void UpdateEndTimeForPreviousLap(long startTime, long? endTime, bool updateRepository, bool raiseEvents)
    {
        // Previous means the latest lap that starts strictly earlier than startTime.
        var lapToUpdate = GetPreviousLapByStartTime(startTime);

        if (lapToUpdate != null)
        {
            PrintLap(this.session.Key, "Updating previous lap - BEFORE", lapToUpdate);

            lapToUpdate.EndTime = endTime;
            PrintLap(this.session.Key, "Updating previous lap - AFTER", lapToUpdate);

            if (updateRepository)
            {
                this.lapRepository.Update(lapToUpdate);
            }

            if (raiseEvents)
            {
                this.OnLapCompleted(lapToUpdate);
            }
        }
    }

    private Lap GetPreviousLapByStartTime(long startTime)
    {
        // Sorting happens on every call, so each lookup is O(n log n) in the number of laps.
        return Items.OrderBy(lap => lap.StartTime)
            .Where(lap => lap.StartTime < startTime)
            .LastOrDefault();
    }

    internal override void AddNoEvent(Lap item)
    {
        // Persists like a normal insert but raises no started, completed or fastest events.
        var index = Items.Count;
        item.SessionId = this.SessionContext.SessionId;
        item.SessionKey = this.SessionContext.SessionKey;
        this.InsertItem(index, item, true, false);
    }

    private Lap GetNextLapByStartTime(long startTime)
    {
        return Items.OrderBy(lap => lap.StartTime)
            .Where(lap => lap.StartTime > startTime)
            .FirstOrDefault();
    }

    private Lap GetMatchingItemWithinDebouncePeriod(Lap newItem)
    {
        // The comparison is inclusive: a difference equal to DebouncePeriod still counts as a
        // match. With the default of 0, only identical start times match.
        return Items.Where(item => TimeDifferenceBetweenItemTimestamps(newItem, item) <= this.DebouncePeriod)
            .OrderBy(item => TimeDifferenceBetweenItemTimestamps(newItem, item))
            .FirstOrDefault();
    }

    private static long TimeDifferenceBetweenItemTimestamps(Lap newLap, Lap existingLap)
    {
        return Math.Abs(newLap.StartTime - existingLap.StartTime);
    }

    private void OnLapStarted(Lap lap)
    {
        this.LapStartedInternal.SafeInvoke(this, new LapEventArgs(this.session.Key, lap));
    }

    private void OnLapCompleted(Lap lap)
    {
        if (lap != null)
        {
            PrintLap(this.session.Key, "Lap Completed", lap);
            this.LapCompletedInternal.SafeInvoke(this, new LapEventArgs(this.session.Key, lap));
            // Laps with no TimeRange, or that do not count for fastest lap, never become fastest.
            // An equal span does not replace the current fastest lap.
            if (lap.TimeRange.HasValue &&
                ((FastestLap == null && lap.CountForFastestLap) ||
                (lap.CountForFastestLap && FastestLap?.TimeRange != null && lap.TimeRange.Value.Span < FastestLap?.TimeRange.Value.Span)))
            {
                OnNewFastestLap(lap);
            }
        }
    }

    private void OnNewFastestLap(Lap lap)
    {
        if (lap != null)
        {
            FastestLap = lap;
            this.NewFastestLapInternal.SafeInvoke(this, new LapEventArgs(this.session.Key, lap));
            PrintLap(this.session.Key, "New Fastest Lap", lap);
        }
    }

    void ILapCollectionInternal.UpdateLastLapEndTime(long sessionEndTime)
    {
        if (Items.Count == 0)
            return;

        // The last lap in storage order, which is the latest start time as long as inserts kept
        // laps sorted.
        var lap = Items.Last();

        lap.EndTime = sessionEndTime;
        // This always persists the lap, even on remote sessions.
        lapRepository.Update(lap);
        
        OnLapCompleted(lap);
    }

    /// <summary>
    /// Add a collection of elements to the collection.
    /// </summary>
    /// <param name="laps"></param>
    public override void Add(IEnumerable<Lap> laps)
    {
        var index = Items.Count;

        // The laps are inserted one at a time without persisting, then written to the repository
        // in a single batch call below.
        foreach (var lap in laps)
        {
            lap.SessionId = this.SessionContext.SessionId;
            lap.SessionKey = this.SessionContext.SessionKey;

            this.InsertItem(index++, lap, updateRepository: false, raiseEvents: false);
        }

        lapRepository.Add(laps.Where(lap => Items.Any(item => ReferenceEquals(item, lap))).ToList());
    }
}
