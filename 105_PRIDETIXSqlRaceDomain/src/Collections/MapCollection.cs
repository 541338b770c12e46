/*
 * Holds the maps of one session and saves them through the repository given to the base
 * collection. Before a map is inserted, it is attached to the session and its conversion function
 * names are checked against the session. Added and removed events go through the event aggregator,
 * using an event type chosen by the map's concrete type and keyed by a SessionIndexer built once
 * from the session context. Map datapoints are loaded from the repository on request and can be
 * cleared in memory.
 */
namespace PRIDETIX.SqlRace.Domain.Collections;

using System.Collections.Generic;
using Common.Events;
using PRIDETIX.SqlRace.Domain.Events;
using Remoting.Server;
using Repositories.Maps;
using System.Linq;
using SqlRace.Domain.Remoting;

/// <summary>
/// Provides a collection for <see cref="LinearMap"/> or <see cref="BilinearMap"/> instances.
/// </summary>
/// <typeparam name="T">A <see cref="MapBase"/> type.</typeparam>
public class MapCollection<T> : PersistableCollection<T> where T : MapBase
{
    private readonly IMapRepository<T> mapRepository;
    /// <summary>
    /// Set to null by the OnDisposed handler registered in the constructor, so the collection does
    /// not keep the session alive after it is disposed.
    /// </summary>
    private Session session;
    /// <summary>
    /// Key for every added and removed event this collection publishes, so subscribers can tell
    /// which session a map belongs to.
    /// </summary>
    private readonly SessionIndexer sessionIndexer;

    /// <summary>
    /// Internal constructor.
    /// </summary>
    /// <param name="repository"></param>
    /// <param name="session"></param>
    /// <param name="eventAggregator"></param>
    internal MapCollection(IMapRepository<T> repository, Session session, IEventAggregator eventAggregator)
        : this(repository, session, eventAggregator, null)
    {
    }

    /// <summary>
    /// Internal constructor.
    /// </summary>
    /// <param name="repository"></param>
    /// <param name="session"></param>
    /// <param name="eventAggregator"></param>
    /// <param name="items"></param>
    internal MapCollection(IMapRepository<T> repository, Session session, IEventAggregator eventAggregator, IEnumerable<T> items)
        : base(repository, session.SessionContext, eventAggregator)
    {
        this.session = session;
        this.mapRepository = repository;
        this.InitialAddItems(items);
        // Created after the initial items are loaded.
        sessionIndexer = new SessionIndexer(this.session.SessionContext);
        this.session.OnDisposed += (s, e) =>
        {
            this.session = null;
        };
    }

    /// <summary>
    /// Populates the datapoints for the given map.
    /// <para />
    /// This is for internal use only.
    /// </summary>
    /// <param name="map">The map to populate.</param>
    public void PopulateDataPoints(T map)
    {
        // Loads datapoints for this one map only; PopulateAllDataPoints repeats the same call for
        // every map in the collection.
        mapRepository.PopulateDataPoints(map);
    }

    /// <summary>
    /// Populates the datapoints for all maps.
    /// </summary>
    public void PopulateAllDataPoints()
    {
        foreach (var map in this.Items)
        {
            mapRepository.PopulateDataPoints(map);
        }
    }

    /// <summary>
    /// Clears all of the datapoints for all maps
    /// </summary>
    public void ClearAllDataPoints()
    {
        // Iterates over a ToList snapshot of the items. Only the in-memory datapoint fields are
        // cleared; nothing is written to the repository.
        this.Items.ToList().ForEach(map =>
        {
            map.BreakXPoints = null;
            map.Values = null;
            // BilinearMap and LapBilinearMap are tested separately because each has its own
            // BreakYPoints; there is no else, so both tests run for every map.
            if (map is BilinearMap)
                (map as BilinearMap).BreakYPoints = null;
            if (map is LapBilinearMap)
                (map as LapBilinearMap).BreakYPoints = null;
        });
    }

    /// <summary>
    /// Inserts a new item into the collection.
    /// </summary>
    /// <param name="index">The item to update.</param>
    /// <param name="newItem">The new item.</param>
    protected override void InsertItem(int index, T newItem)
    {
        // The session is set before validation and the base insert, so the map already points to
        // its owning session when it is stored.
        newItem.Session = this.session;

        // Validation runs before base.InsertItem, so a map only reaches the repository after this
        // call returns.
        this.ValidateConversionFunction(newItem);
        base.InsertItem(index, newItem);
    }

    protected override void PublishAddedEvent(T item)
    {
        // The type tests run in a fixed order, and the first match publishes one event and
        // returns. A map that matches none of the four types publishes nothing.
        if (item is LinearMap)
        {
            this.EventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, LinearMap>>>().Publish(
                new KeyValuePair<SessionIndexer, LinearMap>(sessionIndexer, item as LinearMap));
            return;
        }

        if (item is BilinearMap)
        {
            this.EventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, BilinearMap>>>().Publish(
                new KeyValuePair<SessionIndexer, BilinearMap>(sessionIndexer, item as BilinearMap));
            return;
        }

        if (item is LapLinearMap)
        {
            this.EventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, LapLinearMap>>>().Publish(
                new KeyValuePair<SessionIndexer, LapLinearMap>(sessionIndexer, item as LapLinearMap));
            return;
        }

        if (item is LapBilinearMap)
        {
            this.EventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, LapBilinearMap>>>().Publish(
                new KeyValuePair<SessionIndexer, LapBilinearMap>(sessionIndexer, item as LapBilinearMap));
        }
    }

    /// <summary>
    /// Uses the same type order and return pattern as PublishAddedEvent, so each map's removal
    /// event has the same type as its added event.
    /// </summary>
    protected override void PublishRemovedEvent(T item)
    {
        if (item is LinearMap)
        {
            this.EventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, LinearMap>>>().Publish(
                new KeyValuePair<SessionIndexer, LinearMap>(sessionIndexer, item as LinearMap));
            return;
        }

        if (item is BilinearMap)
        {
            this.EventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, BilinearMap>>>().Publish(
                new KeyValuePair<SessionIndexer, BilinearMap>(sessionIndexer, item as BilinearMap));
            return;
        }

        if (item is LapLinearMap)
        {
            this.EventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, LapLinearMap>>>().Publish(
                new KeyValuePair<SessionIndexer, LapLinearMap>(sessionIndexer, item as LapLinearMap));
            return;
        }

        if (item is LapBilinearMap)
        {
            this.EventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, LapBilinearMap>>>().Publish(
                new KeyValuePair<SessionIndexer, LapBilinearMap>(sessionIndexer, item as LapBilinearMap));
        }
    }

    private void ValidateConversionFunction(MapBase mapBase)
    {
        // The value and X conversion function names are checked for every map type.
        session.ValidateThatConversionsAlreadyExistOnSession(new List<string>()
        {
            mapBase.ConversionValueFunctionName,
            mapBase.ConversionXFunctionName
        });

        // Only the two bilinear types have a Y axis, so only they need a third conversion name
        // checked.
        if (mapBase is BilinearMap)
        {
            session.ValidateThatConversionsAlreadyExistOnSession(new List<string>()
            {
                (mapBase as BilinearMap).ConversionYFunctionName
            });
        }
        else if (mapBase is LapBilinearMap)
        {
            session.ValidateThatConversionsAlreadyExistOnSession(new List<string>()
            {
                (mapBase as LapBilinearMap).ConversionYFunctionName
            });
        }
    }
}
